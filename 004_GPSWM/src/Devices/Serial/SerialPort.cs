/*
 * Opens a serial port by name as a FileStream in Open mode, with the caller's access and sharing;
 * BaseStream stays null until Open succeeds.
 */
using System;
using System.IO;

namespace GPSWM.Devices.Serial
{
	/// <summary>
	/// COM-порт, открываемый как файл по его имени (например, "COM1:").
	/// </summary>
	public class SerialPort
	{
		public SerialPort(string portName, int baudRate)
		{
			PortName = portName;
			BaudRate = baudRate;
		}

		public string PortName { get; private set; }

		public int BaudRate { get; private set; }

		public Stream BaseStream { get; private set; }

		public bool IsOpen
		{
			// A closed FileStream reports neither read nor write, so IsOpen turns false after
			// closing.
			get { return BaseStream != null && (BaseStream.CanRead || BaseStream.CanWrite); }
		}

		public void Open(FileAccess access, FileShare sharing)
		{
			BaseStream = new FileStream(PortName, FileMode.Open, access, sharing);
		}
	}
}
