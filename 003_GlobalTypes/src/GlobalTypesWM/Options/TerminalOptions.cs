/*
 * Keeps key/value settings in memory and stores them in an XML file of
 * configuration/appSettings/add elements with key and value attributes. The constructors resolve
 * the file path, defaulting to settings.xml in the application folder, and load the file if it
 * exists. Keys are upper-cased on load, set and get, so lookups ignore case. The typed getters
 * accept either a value already of the right type or a string to parse, and fall back to the
 * default. SetValue rewrites the whole file unless told not to. File and parse errors go to
 * ExceptionUtils.Process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Text;
using GlobalTypes;

namespace GlobalTypesWM.Options
{
	public class TerminalOptions
	{
		private string optionsPath;
		/// <summary>
		/// Values loaded from the file are strings, while SetValue can store any object; the
		/// getters handle both forms.
		/// </summary>
		private Dictionary<string, object> optionValues = new Dictionary<string, object>();

        /// <summary>
        /// Guards loading, saving and removing the file; GetValue and SetValue reach the dictionary
        /// without taking this lock.
        /// </summary>
        private object syncObj = new object();

        public TerminalOptions()      
		{
            InitOptionsFile("", "");  
		}

        public TerminalOptions(String fileName)
        {
            InitOptionsFile("", fileName);   
        }

        public TerminalOptions(String filePath, string fileName)
        {
            InitOptionsFile(filePath, fileName);   
        }

        private void InitOptionsFile(String filePath, string fileName)
        {
            try
            {
                optionsPath = Path.Combine(
                    string.IsNullOrEmpty(filePath) ? PlatformUtils.GetAppPath() : filePath, string.IsNullOrEmpty(fileName) ? "settings.xml" : string.Format("{0}", fileName));
                // On Win32, a "FILE:\" prefix is stripped from an upper-cased copy of the path, so
                // the resulting path is all upper case.
                if (PlatformUtils.Platform.Win32 == PlatformUtils.GetPlatform() && optionsPath.ToUpper().StartsWith("FILE:\\"))
                {
                    optionsPath = optionsPath.ToUpper().Replace("FILE:\\", "");
                }

                // With no file the options simply start empty; the file is written on the first
                // save.
                if (!File.Exists(optionsPath))
                    return;
                LoadOptions();
            }
            catch (Exception ex)
            {
                ExceptionUtils.Process("Ошибка при определении положения файла с параметрами", ex);
            }
        }
		
        public void LoadOptions()
		{
			try
			{
                lock (syncObj)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(optionsPath);
                    XmlElement xmlRoot = xmlDoc.DocumentElement;

                    // Only the first child of the root is read, which is appSettings in the form
                    // SaveOptions writes; a missing key or value attribute throws, and the catch
                    // keeps only the options read up to that point.
                    XmlNodeList optionNodes = xmlRoot.ChildNodes.Item(0).ChildNodes;
                    if (optionNodes != null)
                    {
                        if (optionNodes.Count > 0)
                        {
                            // Add throws on a key already in the dictionary, whether repeated in
                            // the file or left from an earlier load, which ends loading there.
                            for (int i = 0; i < optionNodes.Count; i++)
                                optionValues.Add(optionNodes.Item(i).Attributes["key"].Value.ToString().ToUpper(), optionNodes.Item(i).Attributes["value"].Value);
                        }
                    }
                }
			}
			catch (Exception ex)
			{
                ExceptionUtils.Process("Ошибка при загрузке параметров", ex);
			}
		}

        public void SaveOptions()
		{
			try
			{
                lock (syncObj)
                {
                    // The writer replaces the file, so every save writes the whole dictionary.
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(optionsPath, Encoding.UTF8))
                    {
                        xmlWriter.WriteStartDocument();
                        xmlWriter.WriteStartElement("configuration");

                        xmlWriter.WriteStartElement("appSettings");

                        foreach (KeyValuePair<string, object> option in optionValues)
                        {
                            xmlWriter.WriteStartElement("add");

                            xmlWriter.WriteStartAttribute("key");
                            xmlWriter.WriteString(option.Key);
                            xmlWriter.WriteEndAttribute();

                            xmlWriter.WriteStartAttribute("value");
                            // A null value is written as an empty attribute and reads back as "",
                            // not null.
                            xmlWriter.WriteString(option.Value == null ? "" : option.Value.ToString());
                            xmlWriter.WriteEndAttribute();

                            xmlWriter.WriteEndElement();
                        }

                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteEndElement();
                        xmlWriter.Close();
                    }
                }
			}
			catch (Exception ex)
			{
                ExceptionUtils.Process("Ошибка при сохранении параметров", ex);
			}
		}

		public object GetValue(string optionName, object defaultValue)
		{
			object returnValue;
            if (optionValues.TryGetValue(optionName.ToUpper(), out returnValue))
                return returnValue;
            else
                return defaultValue;
        }

        public void SetValue(string optionName, object value)
        {
            SetValue(optionName, value, true);
        }

		public void SetValue(string optionName, object value, bool doSave)
		{
			try
			{
                // Inserts a new key or overwrites an existing one.
                if (!optionValues.ContainsKey(optionName.ToUpper()))
                    optionValues.Add(optionName.ToUpper(), value);
                else
                    optionValues[optionName.ToUpper()] = value;

                // Passing false lets callers make several changes and write them with a single
                // SaveOptions call.
                if (doSave)
                    SaveOptions();
			}
			catch (Exception ex)
			{
				ExceptionUtils.Process(string.Format("Ошибка при сохранении параметра ({0})",optionName), ex);
			}
		}

		public bool GetValue_Boolean(string optionName, bool defaultValue)
		{
            object returnValue;
            if (optionValues.TryGetValue(optionName.ToUpper(), out returnValue))
            {
                if (returnValue is bool)
                    return (bool)returnValue;
                if (returnValue is string)
                {
                    var valueStr = (string)returnValue;
                    // Accepts "true" or "false" in any case; any other text returns the default
                    // instead of throwing.
                    if (bool.TrueString.Equals(valueStr, StringComparison.CurrentCultureIgnoreCase) ||
                        bool.FalseString.Equals(valueStr, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return bool.Parse(valueStr);
                    }
                }
            }
            return defaultValue;
        }

		public int GetValue_Int32(string optionName, int defaultValue)
		{
            object returnValue;
            if (optionValues.TryGetValue(optionName.ToUpper(), out returnValue))
            {
                if (returnValue is int)
                    return (int)returnValue;
                if (returnValue is string)
                {
                    var str = (string)returnValue;
                    try
                    {
                        // NumberStyles.Integer allows a sign and surrounding white space but no
                        // group separators: " -12 " gives -12, while "1,000" is logged and the
                        // default is returned.
                        return int.Parse(str, NumberStyles.Integer);
                    }
                    catch (Exception e)
                    {
                        ExceptionUtils.Process(string.Format("Не смогли провести конвертацию в Int32 для параметра: {0}",
                            optionName), e);
                    }
                }
            }
            return defaultValue;
        }

        public double GetValue_Double(string optionName, double defaultValue)
        {
            object returnValue;
            if (optionValues.TryGetValue(optionName.ToUpper(), out returnValue))
            {
                if (returnValue is double)
                    return (double)returnValue;
                if (returnValue is string)
                {
                    var str = (string)returnValue;
                    try
                    {
                        // NumberStyles.Float allows a decimal point and an exponent, read with the
                        // current culture's separator, so "1.5" parses only where '.' is the
                        // decimal separator.
                        return double.Parse(str, NumberStyles.Float);
                    }
                    catch (Exception e)
                    {
                        ExceptionUtils.Process(string.Format("Не смогли провести конвертацию в Double для параметра: {0}",
                            optionName), e);
                    }
                }
            }
            return defaultValue;
        }

		public DateTime GetValue_DateTime(string optionName, DateTime defaultValue)
		{
            object returnValue;
            if (optionValues.TryGetValue(optionName.ToUpper(), out returnValue))
            {
                if (returnValue is DateTime)
                    return (DateTime)returnValue;
                if (returnValue is string)
                {
                    var str = (string)returnValue;
                    try
                    {
                        // Parsed with the current culture, so the same text can give different
                        // dates, or fail, under another culture.
                        return DateTime.Parse(str);
                    }
                    catch (Exception e)
                    {
                        ExceptionUtils.Process(string.Format("Не смогли провести конвертацию в DateTime для параметра: {0}",
                            optionName), e);
                    }
                }
            }
            return defaultValue;
        }

		public string GetValue_String(string optionName, string defaultValue)
		{
			object returnValue;
			if (optionValues.TryGetValue(optionName.ToUpper(), out returnValue))
			{
			    if (returnValue is string)
			        return returnValue as string;
			    // Any other stored type is turned into text, so an int 5 gives "5".
			    return string.Format("{0}", returnValue);
			}
			return defaultValue;
		}

		public void Remove()
		{
			try
			{
                lock (syncObj)
                {
                    if (File.Exists(optionsPath))
                        File.Delete(optionsPath);

                    // The in-memory values are cleared as well, so a later SetValue writes a new
                    // file holding only that value.
                    optionValues.Clear();
                }
			}
			catch (Exception ex)
			{                
                ExceptionUtils.Process(string.Format("Ошибка при удалении файла \"{0}\"", optionsPath), ex);
			}
		}
	}
}
