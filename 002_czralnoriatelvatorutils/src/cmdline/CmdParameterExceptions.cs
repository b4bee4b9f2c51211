using cz.ralnoria.telvator.utils.Properties;

namespace cz.ralnoria.telvator.utils.cmdline
{
    /// <summary>
    /// Base class for exceptions that may be raised during command line parameters parsing.
    /// </summary>
    public abstract class CmdParameterParsingException : System.Exception
    {
        /// <summary>
        /// Each derived constructor must set this, because Message returns it unchanged and the
        /// base constructor is called without text.
        /// </summary>
        protected string message;

        public override string Message
        {
            get
            {
                return message;
            }
        }

    }

    /// <summary>
    /// No parameter with given name exists.
    /// </summary>
    public class CmdParameterUnknownException : CmdParameterParsingException
    {
        public string ParameterName { get; private set; }

        public CmdParameterUnknownException(string name)
            : base()
        {
            ParameterName = name;
            // The text comes from a localized format string with the parameter name as its only
            // placeholder.
            message = string.Format(Resources.exCmdParameterUnknownException, name);
        }
    }

    /// <summary>
    /// Raised when an option that takes an argument is last on the line or is followed by something
    /// starting with a dash.
    /// </summary>
    public class CmdParameterMissingArgumentException : CmdParameterParsingException
    {
        public CmdParameter Parameter { get; private set; }
        
        public CmdParameterMissingArgumentException(CmdParameter parameter)
            : base()
        {
            Parameter = parameter;
            message = string.Format(Resources.exCmdParameterMissingArgumentException, parameter.Name);
        }
    }

    /// <summary>
    /// Raised on a second occurrence of an option whose MultipleOccurrences is false.
    /// </summary>
    public class CmdParameterCannotBeRepeatedException : CmdParameterParsingException
    {
        public CmdParameter Parameter { get; private set; }
        
        public CmdParameterCannotBeRepeatedException(CmdParameter parameter)
            : base()
        {
            Parameter = parameter;          
            message = string.Format(Resources.exCmdParameterCannotBeRepeatedException, parameter.Name);
        }
    }

    /// <summary>
    /// Badly formatted parameter. Parameters should start with one dash followed by 
    /// a single character or two dashes followed by multiple characters.
    /// Also, no parameter can be a single dash or double dash only.
    /// </summary>
    public class CmdParameterFormatException : CmdParameterParsingException
    {
        public string Argument { get; private set; }

        public CmdParameterFormatException(string arg)
            : base()
        {
            Argument = arg;
            message = string.Format(Resources.exCmdParameterFormatException, Argument);
        }
    }
}
