/*
 * Maps test names to their TestResults and answers selection, validation and score lookups across
 * all tests.
 */
using System;
using System.Collections.Generic;

namespace UICore.Code
{
	public class Results
    {
        /// <summary>
        /// Keyed by test name; getScore and IsTestSelected look tests up by that key.
        /// </summary>
        public Dictionary<String, TestResults> TestResults = new Dictionary<String, TestResults>();

        public bool IsTestSelected(string testName)
        {
            // A missing test counts as not selected instead of throwing.
            return TestResults.ContainsKey(testName) && TestResults[testName].IsSelected;
        }

        public bool IsDefaultOnlineValidationOk
        {
            get
            {
                // True as soon as one test passes; an empty dictionary gives false.
                foreach (TestResults testResult in TestResults.Values)
                {
                    if (testResult.IsDefaultOnlineValidationOk)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets Score class by score name
        /// </summary>
        /// <param name="scoreName">Name of the score to find</param>
        /// <returns>Wanted score or null when the score does not exist</returns>
        public Score getScore(string scoreName)
        {
            // Only part scores are searched. The score name is first mapped to its test name, and
            // a missing test or a missing score gives null.
            string testName = Code.Id.getTestNameByScoreName(scoreName);

            if (TestResults.ContainsKey(testName))
            {
                Dictionary<string, Score> testPartScores = TestResults[testName].TestPartScores;

                if (testPartScores.ContainsKey(scoreName))
                {
                    return testPartScores[scoreName];
                }
            }

            return null;
        }
    }
}
