using Minotec.BenchmarkUtility;

namespace UICore.Code
{
    public class OnlineInstructions
    {
        public ServerChoice ServerChoice { get; set; }
        public bool Validate { get; set; }
        public bool ViewOnline { get; set; }
        public bool HideResult { get; set; }

        /// <summary>
        /// Server will be Auto and options for the scores to be online, valid and hidden is set to true.
        /// </summary>
        public OnlineInstructions()
        {
            ServerChoice = ServerChoice.Auto;
            Validate = true;
            ViewOnline = true;
            HideResult = true;
        }

        /// <summary>
        /// Constructor without default values.
        /// </summary>
        public OnlineInstructions( ServerChoice serverChoice, bool validate, bool viewOnline, bool hideResult )
        {
            ServerChoice = serverChoice;
            Validate = validate;
            ViewOnline = viewOnline;
            HideResult = hideResult;
        }

        /// <summary>
        /// HideResult alone does not count as an online feature.
        /// </summary>
        public bool IsSomeOnlineFeatureEnabled
        {
            get { return Validate || ViewOnline; }
        }

        public bool IsOnlyValidation
        {
            get { return Validate && !ViewOnline; }
        }
    }
}
