// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. This file is the stand-in's own: the state a
// terminal keeps, and the plain text file it is kept in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// Everything one terminal holds: users, registry parameters, clock, admin password and
    /// transaction-log entries.
    ///
    /// File format (UTF-8, one item a line, blank lines and lines starting with # ignored,
    /// "key=value" lines with the value trimmed, bytes as hexadecimal):
    ///   [terminal]        password=12345, clock=yyyyMMddTHHmmss, clock_set_at=yyyyMMddTHHmmss
    ///   [parameters]      one registry key=value a line
    ///   [user ID]         field.NAME=HEX (user-data field), bio=IDENTIFIER,TYPE,FORMAT,QUALITY,HEX
    ///   [log]             user_id, action_status, action, date, match_biometric_id,
    ///                     matching_score, pressed_key, picture (HEX)
    /// Enum values are written by name when they have one, else as numbers; both are read.
    /// The clock: no clock line means the terminal runs on the machine's local time; clock alone
    /// means it stands at that time; clock with clock_set_at means it runs on from clock since the
    /// local time clock_set_at.
    /// </summary>
    internal class TerminalState
    {
        internal const string FactoryPassword = "12345";

        internal readonly List<Record> Users = new List<Record>();
        internal readonly ParameterSet Parameters = new ParameterSet();
        internal readonly List<Ma5gTransactionLogEntry> Logs = new List<Ma5gTransactionLogEntry>();
        internal string Password = FactoryPassword;
        internal DateTime? Clock;
        internal DateTime? ClockSetAt;

        internal Record FindUser(string id)
        {
            return Users.Find(user => user.GetRecordId() == id);
        }

        internal DateTime Now()
        {
            if (Clock == null)
            {
                return DateTime.Now;
            }
            if (ClockSetAt == null)
            {
                return Clock.Value;
            }
            return Clock.Value + (DateTime.Now - ClockSetAt.Value);
        }

        internal void SetClock(DateTime value)
        {
            DateTime now = DateTime.Now;
            Clock = value;
            // Kept to the second, like everything else in the file.
            ClockSetAt = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        #region Writing

        internal string ToText(string address)
        {
            StringBuilder text = new StringBuilder();
            text.Append("# Terminal stand-in state for ").Append(address).Append('\n');
            text.Append("[terminal]\n");
            text.Append("password=").Append(Password).Append('\n');
            if (Clock != null)
            {
                text.Append("clock=").Append(DateTimeSettings.ToText(Clock.Value)).Append('\n');
            }
            if (ClockSetAt != null)
            {
                text.Append("clock_set_at=").Append(DateTimeSettings.ToText(ClockSetAt.Value)).Append('\n');
            }

            text.Append("\n[parameters]\n");
            foreach (Parameter parameter in Parameters.Parameters)
            {
                text.Append(parameter.Key).Append('=').Append(parameter.Value).Append('\n');
            }

            foreach (Record user in Users)
            {
                text.Append("\n[user ").Append(user.GetRecordId()).Append("]\n");
                foreach (KeyValuePair<string, ByteVector> field in user.Fields)
                {
                    text.Append("field.").Append(field.Key).Append('=').Append(ToHex(field.Value.ToBytes())).Append('\n');
                }
                foreach (BioData bioData in user.BioDataList)
                {
                    text.Append("bio=")
                        .Append(((int)bioData.GetIdentifier()).ToString(CultureInfo.InvariantCulture)).Append(',')
                        .Append(EnumText(bioData.DataType)).Append(',')
                        .Append(EnumText(bioData.GetFormat())).Append(',')
                        .Append(bioData.GetQuality().ToString(CultureInfo.InvariantCulture)).Append(',')
                        .Append(ToHex(bioData.GetData().ToBytes())).Append('\n');
                }
            }

            foreach (Ma5gTransactionLogEntry entry in Logs)
            {
                text.Append("\n[log]\n");
                text.Append("user_id=").Append(entry.GetUserId()).Append('\n');
                text.Append("action_status=").Append(EnumText(entry.GetActionStatus())).Append('\n');
                text.Append("action=").Append(EnumText(entry.GetAction())).Append('\n');
                text.Append("date=").Append(entry.GetDate()).Append('\n');
                text.Append("match_biometric_id=").Append(entry.GetMatchBiometricId().ToString(CultureInfo.InvariantCulture)).Append('\n');
                text.Append("matching_score=").Append(entry.GetMatchingScore().ToString(CultureInfo.InvariantCulture)).Append('\n');
                text.Append("pressed_key=").Append(entry.GetPressedKey().ToString(CultureInfo.InvariantCulture)).Append('\n');
                text.Append("picture=").Append(ToHex(entry.GetPicture().ToBytes())).Append('\n');
            }
            return text.ToString();
        }

        private static string EnumText<T>(T value) where T : struct
        {
            if (Enum.IsDefined(typeof(T), value))
            {
                return value.ToString();
            }
            return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        private static string ToHex(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return hex.ToString();
        }

        #endregion

        #region Reading

        /// <summary>
        /// Reads a state file's text; a line it cannot read is a MaciException naming the source
        /// and the line.
        /// </summary>
        internal static TerminalState Parse(string text, string source)
        {
            TerminalState state = new TerminalState();
            string section = null;
            Record user = null;
            Ma5gTransactionLogEntry entry = null;
            string[] lines = text.Split('\n');
            for (int number = 1; number <= lines.Length; number++)
            {
                string line = lines[number - 1].Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                try
                {
                    if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                    {
                        string name = line.Substring(1, line.Length - 2).Trim();
                        user = null;
                        entry = null;
                        if (name == "terminal" || name == "parameters")
                        {
                            section = name;
                        }
                        else if (name == "log")
                        {
                            section = name;
                            entry = new Ma5gTransactionLogEntry();
                            state.Logs.Add(entry);
                        }
                        else if (name.StartsWith("user ", StringComparison.Ordinal) && name.Substring(5).Trim().Length > 0)
                        {
                            section = "user";
                            string id = name.Substring(5).Trim();
                            if (state.FindUser(id) != null)
                            {
                                throw new FormatException(String.Format("user {0} is there twice", id));
                            }
                            user = new Record(id);
                            state.Users.Add(user);
                        }
                        else
                        {
                            throw new FormatException(String.Format("unknown section [{0}]", name));
                        }
                        continue;
                    }

                    int equals = line.IndexOf('=');
                    if (equals <= 0)
                    {
                        throw new FormatException("expected key=value");
                    }
                    string key = line.Substring(0, equals).Trim();
                    string value = line.Substring(equals + 1).Trim();
                    switch (section)
                    {
                        case "terminal":
                            ReadTerminalLine(state, key, value);
                            break;
                        case "parameters":
                            state.Parameters.Add(new Parameter(key, value));
                            break;
                        case "user":
                            ReadUserLine(user, key, value);
                            break;
                        case "log":
                            ReadLogLine(entry, key, value);
                            break;
                        default:
                            throw new FormatException("a value before any section");
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    throw new MaciException(String.Format("{0}, line {1}: {2}", source, number, e.Message));
                }
            }
            foreach (Ma5gTransactionLogEntry log in state.Logs)
            {
                if (log.Date == null)
                {
                    throw new MaciException(String.Format("{0}: a [log] entry has no date", source));
                }
            }
            return state;
        }

        private static void ReadTerminalLine(TerminalState state, string key, string value)
        {
            switch (key)
            {
                case "password":
                    state.Password = value;
                    break;
                case "clock":
                    state.Clock = ParseDate(value);
                    break;
                case "clock_set_at":
                    state.ClockSetAt = ParseDate(value);
                    break;
                default:
                    throw new FormatException(String.Format("unknown key '{0}' in [terminal]", key));
            }
        }

        private static void ReadUserLine(Record user, string key, string value)
        {
            if (key.StartsWith("field.", StringComparison.Ordinal) && key.Length > 6)
            {
                user.SetUserDataField(key.Substring(6), FromHex(value));
            }
            else if (key == "bio")
            {
                string[] parts = value.Split(new[] { ',' }, 5);
                if (parts.Length != 5)
                {
                    throw new FormatException("bio needs IDENTIFIER,TYPE,FORMAT,QUALITY,HEX");
                }
                BioData bioData = new BioData(
                    new ByteVector(FromHex(parts[4])),
                    ParseEnum<BioDataType>(parts[1]),
                    ParseEnum<BioDataFormat>(parts[2]),
                    (BioDataIdentifier)Int32.Parse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture));
                bioData.SetQuality(Int32.Parse(parts[3].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture));
                user.AddBioData(bioData);
            }
            else
            {
                throw new FormatException(String.Format("unknown key '{0}' in [user]", key));
            }
        }

        private static void ReadLogLine(Ma5gTransactionLogEntry entry, string key, string value)
        {
            switch (key)
            {
                case "user_id":
                    entry.UserId = value;
                    break;
                case "action_status":
                    entry.ActionStatus = ParseEnum<OperationLogStatus>(value);
                    break;
                case "action":
                    entry.Action = ParseEnum<LogAction>(value);
                    break;
                case "date":
                    ParseDate(value);
                    entry.Date = value;
                    break;
                case "match_biometric_id":
                    entry.MatchBiometricId = Int32.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    break;
                case "matching_score":
                    entry.MatchingScore = Int32.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    break;
                case "pressed_key":
                    entry.PressedKey = UInt32.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    break;
                case "picture":
                    entry.Picture = FromHex(value);
                    break;
                default:
                    throw new FormatException(String.Format("unknown key '{0}' in [log]", key));
            }
        }

        private static DateTime ParseDate(string value)
        {
            DateTime result;
            if (!DateTimeSettings.TryParse(value, out result))
            {
                throw new FormatException(String.Format("'{0}' is not a date of the form {1}", value, DateTimeSettings.Format));
            }
            return result;
        }

        private static T ParseEnum<T>(string value) where T : struct
        {
            T result;
            if (!Enum.TryParse(value.Trim(), false, out result))
            {
                throw new FormatException(String.Format("'{0}' is not a {1}", value, typeof(T).Name));
            }
            return result;
        }

        private static byte[] FromHex(string value)
        {
            string hex = value.Replace(" ", "").Replace("\t", "");
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("hexadecimal bytes need an even number of digits");
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        #endregion
    }
}
