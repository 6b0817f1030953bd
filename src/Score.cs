/*
 * Holds one benchmark score with its preset, status and selection flag, and derives validity and
 * error state from them. Lookups through Id map ScoreName to its test, type and default preset.
 * SetCanceledStatus writes the same status pair that IsCanceled checks.
 */
using System;

namespace UICore.Code
{
    public class Score
    {
        public Score()
        {
            ScoreName = Id.Unknown;
            Value = 0.0f;
            this.Preset = "";
            Status = "";
        }

        public string ScoreName { get; set; }
        public float Value { get; set; }
        public string Preset { get; set; }
        public string Status { get; set; }
        public bool IsSelected { get; set; }

        public string TestName
        {
            get { return Id.getTestNameByScoreName(ScoreName); }
        }

        public ScoreType ScoreType
        {
            get { return Id.getScoreTypeByScoreName(ScoreName); }
        }

        public bool IsScoreValid
        {
            get { return isScoreValid(Id.TestDefaultPresets[TestName], false); }
        }

        public bool isScoreValid(bool validCustomSettings)
        {
            return isScoreValid(Id.TestDefaultPresets[TestName], validCustomSettings);
        }

        /// <summary>
        /// A score passes when its preset equals requiredPreset. When validCustomSettings is true,
        /// it also passes if its preset starts with requiredPreset and contains custom; for
        /// example, with required P, preset P_custom passes only with true. It must also be
        /// selected and have a value present.
        /// </summary>
        public bool isScoreValid(string requiredPreset, bool validCustomSettings)
        {
            if ((Preset != requiredPreset) &&
                (Preset.StartsWith(requiredPreset) == false || Preset.Contains("custom") == false || validCustomSettings == false))
            {
                return false;
            }

            if (IsSelected == false)
            {
                return false;
            }

            if (IsValuePresent == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Math.Floor rounds down, so 12.9 gives 12 and -0.5 gives -1.
        /// </summary>
        public int IntValue
        {
            get { return (int)Math.Floor(Value); }
        }

        public bool IsScoreAffecting
        {
            get
            {
                return Id.ScoreAffectingTestParts[TestName].Contains(ScoreName);
            }
        }

        public bool IsCustom
        {
            get
            {
                if (IsValuePresent == false && this.Preset == "")
                {
                    return false;
                }

                return (this.Preset != Id.TestDefaultPresets[TestName]);
            }
        }

        public bool IsValuePresent
        {
            get { return !IsError && Value > 0; }
        }

        public bool IsCanceled
        {
            get { return IsSelected && StatusCode == 1000 && Status == "Canceled"; }
        }

        public bool IsError
        {
            // Only a selected score can be an error. It must have StatusCode 0 and Status exactly
            // OK, so a selected score whose Status is still empty counts as an error.
            get { return IsSelected && (StatusCode != 0 || Status != "OK"); }
        }

        public int StatusCode { get; set; }

        public bool IsStatus
        {
            get { return (StatusCode > 0 || Status != ""); }
        }

        internal void SetCanceledStatus()
        {
            StatusCode = 1000;
            Status = "Canceled";
        }
    }
}
