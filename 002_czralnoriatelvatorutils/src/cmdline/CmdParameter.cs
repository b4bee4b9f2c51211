using System.Collections.Generic;

namespace cz.ralnoria.telvator.utils.cmdline
{
    /// <summary>
    /// Command line parameter possibly with an argument. 
    /// Name of parameters is composed from two forms: short (1 char)
    /// and long (multiple chars). For example: -i (= short) or --input (= long)
    /// </summary>
    public class CmdParameter
    {
        /// <summary>
        /// Short name of the parameter. Null character indicates that the parameter does not have the 
        /// short version.
        /// </summary>
        public char ShortName { get; private set; }

        /// <summary>
        /// Long name of the parameter (multiple characters) or null if the long version does not exist 
        /// for the particular parameter.
        /// </summary>
        public string LongName { get; private set; }

        /// <summary>
        /// Human readable name of the parameter.
        /// </summary>
        public string Name
        {
            get
            {
                // With both forms present the result looks like "-i/--input"; with only a short
                // form it is the bare character without a dash.
                if (LongName != null && ShortName != '\0')
                {
                    return "-" + ShortName + "/--" + LongName;
                }
                if (ShortName != '\0')
                {
                    return "" + ShortName;
                }
                return LongName;
            }
        }

        /// <summary>
        /// Indicates that the parameter has an argument.
        /// </summary>
        public bool HasArgument { get; private set; }

        /// <summary>
        /// Indicates that the parameter can occur multiple times and all arguments are handled.
        /// </summary>
        public bool MultipleOccurrences { get; set; }

        /// <summary>
        /// This property indicates whether a particular parameter was encountered on command line.
        /// </summary>
        public bool IsPresent { get; internal set; }

        /// <summary>
        /// Arguments collected for the parameter from the command line.
        /// </summary>
        public List<string> Arguments { get; private set; }

        /// <summary>
        /// Restore initial state.
        /// </summary>
        internal void Reset()
        {
            // Arguments is only created here, so it stays null until Reset runs, which
            // CmdParameters.Parse does before collecting any arguments.
            IsPresent = false;
            Arguments = new List<string>();
        }

        /// <summary>
        /// Internal so that parameters are created only through CmdParameters, which also enters
        /// them in its name lookups.
        /// </summary>
        internal CmdParameter(char ShortName, string LongName, bool HasArgument)
        {
            this.ShortName = ShortName;
            this.LongName = LongName;
            this.HasArgument = HasArgument;
            // Repeats are rejected by default; callers opt in by setting MultipleOccurrences after
            // registration.
            this.MultipleOccurrences = false;
        }
    }
}
