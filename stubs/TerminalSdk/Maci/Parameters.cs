// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// One registry key and its value.
    /// </summary>
    public class Parameter
    {
        private readonly string key;
        private readonly string value;

        public Parameter(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        internal string Key
        {
            get { return key; }
        }

        internal string Value
        {
            get { return value; }
        }
    }

    /// <summary>
    /// Registry parameters by key; adding a key that is there replaces its value.
    /// </summary>
    public class ParameterSet
    {
        private readonly List<Parameter> parameters = new List<Parameter>();

        public void Add(Parameter parameter)
        {
            if (parameter == null)
            {
                throw new MaciArgumentException("No parameter given.");
            }
            int index = parameters.FindIndex(p => p.Key == parameter.Key);
            if (index < 0)
            {
                parameters.Add(parameter);
            }
            else
            {
                parameters[index] = parameter;
            }
        }

        /// <summary>
        /// The value of the key; a key the set does not hold is an error.
        /// </summary>
        public string GetParameter(string key)
        {
            Parameter parameter = parameters.Find(p => p.Key == key);
            if (parameter == null)
            {
                throw new MaciArgumentException(String.Format("No parameter '{0}'.", key));
            }
            return parameter.Value;
        }

        internal List<Parameter> Parameters
        {
            get { return parameters; }
        }
    }

    /// <summary>
    /// A terminal's local date and time, as text "yyyyMMddTHHmmss".
    /// </summary>
    public class DateTimeSettings
    {
        internal const string Format = "yyyyMMddTHHmmss";

        private string dateTime;

        public void SetDateTime(string value)
        {
            DateTime parsed;
            if (!TryParse(value, out parsed))
            {
                throw new MaciArgumentException(String.Format("'{0}' is not a date and time of the form {1}.", value, Format));
            }
            dateTime = value;
        }

        /// <summary>
        /// The text set, or null when none was.
        /// </summary>
        public string GetDateTime()
        {
            return dateTime;
        }

        internal static bool TryParse(string value, out DateTime result)
        {
            return DateTime.TryParseExact(value, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }

        internal static string ToText(DateTime value)
        {
            return value.ToString(Format, CultureInfo.InvariantCulture);
        }
    }
}
