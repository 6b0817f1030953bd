/*
 * Holds one test's scores in two dictionaries keyed by score name, TestScores and TestPartScores,
 * and derives its status flags by scanning them on every read. Most flags look only at
 * TestPartScores, and several of those count only parts marked score-affecting.
 */
using System.Collections.Generic;

namespace UICore.Code
{
    public class TestResults
    {
        /// <summary>
        /// GetScoreByType and HasScores search this dictionary before TestPartScores; the other
        /// flags ignore it.
        /// </summary>
        public Dictionary<string, Score> TestScores = new Dictionary<string, Score>();
        public Dictionary<string, Score> TestPartScores = new Dictionary<string, Score>();

        public string TestName;
        public string TestVersion { get; set; }

        public bool IsCustom
        {
            get
            {
                foreach (Score value in TestPartScores.Values)
                {
                    // Parts that don't affect the score are ignored even if they are custom.
                    if (value.IsScoreAffecting && value.IsCustom)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsError
        {
            get
            {
                foreach (Score value in TestPartScores.Values)
                {
                    if (value.IsScoreAffecting && value.IsError)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsCanceled
        {
            get
            {
                foreach (Score value in TestPartScores.Values)
                {
                    // Once any score-affecting part is in error, every part is checked for
                    // cancellation, including parts that don't affect the score; otherwise only
                    // score-affecting parts are checked. IsError is recomputed on each iteration.
                    if (IsError || value.IsScoreAffecting)
                    {
                        if (value.IsCanceled)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Maps each key to its ScoreType to find a match. Test-level scores win over part scores,
        /// and when nothing matches a new empty Score is returned rather than null.
        /// </summary>
        public Score GetScoreByType(ScoreType type)
        {
            foreach (KeyValuePair<string, Score> entry in TestScores)
            {
                if (Code.Id.getScoreTypeByScoreName(entry.Key) == type)
                {
                    return entry.Value;
                }
            }

            foreach (KeyValuePair<string, Score> entry in TestPartScores)
            {
                if (Code.Id.getScoreTypeByScoreName(entry.Key) == type)
                {
                    return entry.Value;
                }
            }
            return new Score();
        }

        public bool HasScores
        {
            get
            {
                // True if any score in either dictionary has a value.
                foreach (Score value in TestScores.Values)
                {
                    if (value.IsValuePresent)
                    {
                        return true;
                    }
                }
                foreach (Score value in TestPartScores.Values)
                {
                    if (value.IsValuePresent)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsSelected
        {
            get
            {
                // Any selected part selects the whole test, whether or not it affects the score.
                foreach (Score value in TestPartScores.Values)
                {
                    if (value.IsSelected)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when every score-affecting part is valid and there is at least one. An empty
        /// dictionary gives false.
        /// </summary>
        public bool IsDefaultOnlineValidationOk
        {
            get
            {
                bool isOk = false;
                foreach (Score score in TestPartScores.Values)
                {
                    // Parts that don't affect the score are skipped, valid or not.
                    if (score.IsScoreAffecting)
                    {
                        if (!score.IsScoreValid)
                        {
                            return false;
                        }
                        isOk = true;
                    }
                }
                return isOk;
            }
        }

    } //class

} //namespace
