/*
 * HelperFunc holds serialization helpers and byte conversions: XML through XmlSerializer, binary
 * through BinaryFormatter, and conversions among strings, ints, byte arrays and ByteVector. The
 * conversion helpers log failures to Writelog and return null instead of throwing. BindChanger is
 * attached only to binary deserialization. It remaps two type names from the PushPull.Template
 * namespace to PushPull.TemplateLogic, so data serialized under the first names loads into the
 * second types.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Reflection;

namespace dradavo.Desktop.FingerScanner.BLL.General
{
    public static class HelperFunc
    {
        public static string SerializeToXml<T>(T value)
        {
            // StringWriter reports UTF-16, so the XML declaration in the result names utf-16.
            StringWriter stringWriter = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(stringWriter, value);
            return stringWriter.ToString();
        }

        public static byte[] SerializeToBinary<T>(T value)
        {
            MemoryStream stream = new MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {              
                formatter.Serialize(stream, value);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                // Shows a message box before rethrowing, so this needs a UI context, and callers
                // still receive the exception.
                MessageBox.Show("SerializeToBinary: Failed to serialize object. Reason: " + e.Message);
                throw;
            }
            return stream.ToArray();
        }

        public static T DeserializeFromXml<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (TextReader reader = new StringReader(xml))
            {
                try
                {
                    return (T)serializer.Deserialize(reader);
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    throw new Exception("DeserializeFromXml: Failed to deserialize object. Reason: " + e.Message);
                }
            }
        }

        public static T DeserializeFromBinary<T>(byte[] binaryData)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Every type in the stream is resolved through BindChanger against the executing
            // assembly.
            formatter.Binder = new BindChanger();
            using (MemoryStream stream = new MemoryStream(binaryData))
            {
                try
                {
                    return (T)formatter.Deserialize(stream);
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    throw new Exception("DeserializeFromXml: Failed to deserialize object. Reason: " + e.Message);
                }
            }
        }

        public static byte[] ToBytes(this string str)
        {
            // Copies the raw UTF-16 code units, two bytes per char, so "ab" becomes 4 bytes;
            // GetString reverses this.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            // Needs an even byte count: with 5 bytes the char array holds only 4, and BlockCopy
            // throws.
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        public static Ralsalio.ValsaRen.Maci.ByteVector MakeByteVectorFromString(string Value)
        {
            try
            {
                Ralsalio.ValsaRen.Maci.ByteVector _ByteVectorValue = new Ralsalio.ValsaRen.Maci.ByteVector();

                // ASCII encoding turns any non-ASCII character into '?'. A null Value throws here
                // and ends up as a logged null result.
                byte[] _Val = Encoding.ASCII.GetBytes(Value);
                for (int i = 0; i < _Val.Length; i++)
                {
                    _ByteVectorValue.Add(_Val[i]);
                }
                return _ByteVectorValue;
            }
            catch(Exception e)
            {
                Writelog.Log.add_log(string.Format("Error:{0}", e.ToString()));                
                return null;
            }
        }

        public static byte[] MakeByteArrayFromInt(int Value)
        {
            try
            {                
                // Only 0–255 fit. 256 or -1 raises OverflowException, which is logged, and null is
                // returned.
                byte _ByteVal = Convert.ToByte(Value.ToString());
                byte[] _arr = new byte[1];
                _arr[0] = _ByteVal;
                return _arr;
            }
            catch(Exception e)
            {
                Writelog.Log.add_log(string.Format("Error:{0}", e.ToString()));
                return null;
            }
        }

        public static byte[] MakeByteArrayFromString(string Value)
        {
            try
            {
                // Parses decimal text: "300" overflows and "abc" is a format error, both giving a
                // logged null. A null string gives 0 from Convert.ToByte, so it yields a one-byte
                // array holding 0.
                byte _ByteVal = Convert.ToByte(Value);
                byte[] _arr = new byte[1];
                _arr[0] = _ByteVal;
                return _arr;
            }
            catch (Exception e)
            {
                Writelog.Log.add_log(string.Format("Error:{0}", e.ToString()));
                return null;
            }
        }


        public static byte[] ByteVectorToByteArray(Ralsalio.ValsaRen.Maci.ByteVector Value)
        {
            // A null Value throws here, outside the try. Exceptions during the copy return null
            // instead.
            byte[] _ArrImage = new byte[Value.Count];
            int _index = 0;
            try
            {
                foreach (var x in Value.ToList<byte>())
                {
                    _ArrImage[_index] = x;
                    _index++;
                }
            }
            catch(Exception)
            {
                return null;
            }
            return _ArrImage;
        }
    }

    /// <summary>
    /// Analyze path.
    /// Load old .net path name to the new class type.
    /// </summary>
    class BindChanger : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type typeToDeserialize = null;
            // assemblyName from the stream is ignored, and every type is looked up in the
            // executing assembly.
            string curAssName = Assembly.GetExecutingAssembly().FullName;
            string newTypeName = typeName;
            if (typeName == "dradavo.Desktop.FingerScanner.BLL.PushPull.Template.BasicFP")
                newTypeName = "dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic.BasicFP";
            if (typeName == "dradavo.Desktop.FingerScanner.BLL.PushPull.Template.UserRights")
                newTypeName = "dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic.UserRights";
            // Type.GetType returns null when the name does not resolve in that assembly.
            typeToDeserialize = Type.GetType(string.Format("{0}, {1}", newTypeName, curAssName));
            return typeToDeserialize;
        }
    }
}
