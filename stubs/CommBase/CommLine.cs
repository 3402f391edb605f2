// Stand-in for the serial-port helper library that GPSDevice uses (CommLine, CommLineSettings, ...): hands on to System.IO.Ports.SerialPort.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

/// <summary>
/// Control characters a line filter can name.
/// </summary>
public enum ASCII : byte
{
	LF = 0x0A,
	CR = 0x0D
}

/// <summary>
/// Flow control of the port.
/// </summary>
public enum Handshake
{
	none
}

/// <summary>
/// Port settings: name (Windows style, "COM3:"), baud rate and flow control; 8 data bits, no
/// parity, one stop bit.
/// </summary>
public class CommBaseSettings
{
	public string port = "COM1:";
	public int baudRate = 2400;
	public Handshake handshake = Handshake.none;

	public void SetStandard(string Port, int Baud, Handshake Hs)
	{
		port = Port;
		baudRate = Baud;
		handshake = Hs;
	}
}

/// <summary>
/// Settings of a line-based port: the received characters in rxFilter end a line and are dropped.
/// </summary>
public class CommLineSettings : CommBaseSettings
{
	public ASCII[] rxFilter = new ASCII[0];
}

/// <summary>
/// A serial port read line by line. Open takes its settings from CommSettings; each received line
/// (without the filter characters, empty lines skipped) goes to OnRxLine on a reader thread, and a
/// failure of that thread goes to OnRxException. The port name loses its trailing colon, so
/// "COM3:" opens COM3 (on Mono under Linux: the device or link named COM3 in the working folder).
/// </summary>
public abstract class CommLine : IDisposable
{
	private SerialPort m_xPort;
	private Thread m_xReader;
	private volatile bool m_bClosing;
	private ASCII[] m_xFilter = new ASCII[0];

	protected abstract CommBaseSettings CommSettings();

	protected virtual void OnRxLine(string s)
	{
	}

	protected virtual void OnRxException(Exception e)
	{
	}

	protected void Setup(CommLineSettings s)
	{
		m_xFilter = s.rxFilter ?? new ASCII[0];
	}

	public bool Online
	{
		get { return m_xPort != null && m_xPort.IsOpen; }
	}

	public bool Open()
	{
		if (Online)
			return true;

		CommBaseSettings xSettings = CommSettings();
		string strPort = xSettings.port.TrimEnd(':');
		try
		{
			m_xPort = new SerialPort(strPort, xSettings.baudRate, Parity.None, 8, StopBits.One);
			m_xPort.Handshake = System.IO.Ports.Handshake.None;
			m_xPort.ReadTimeout = 200;
			m_xPort.Open();
		}
		catch (Exception)
		{
			m_xPort = null;
			return false;
		}

		m_bClosing = false;
		m_xReader = new Thread(ReceiveThread);
		m_xReader.IsBackground = true;
		m_xReader.Start();
		return true;
	}

	public void Send(string s)
	{
		byte[] ba = Encoding.ASCII.GetBytes(s);
		m_xPort.Write(ba, 0, ba.Length);
	}

	/// <summary>
	/// Waits until what was sent has left the port.
	/// </summary>
	public void Flush()
	{
		if (Online)
			m_xPort.BaseStream.Flush();
	}

	public void Close()
	{
		m_bClosing = true;
		SerialPort xPort = m_xPort;
		m_xPort = null;
		if (xPort != null)
			xPort.Close();
		if (m_xReader != null && m_xReader != Thread.CurrentThread)
			m_xReader.Join(1000);
		m_xReader = null;
	}

	public void Dispose()
	{
		Close();
	}

	private bool IsFilter(int b)
	{
		foreach (ASCII a in m_xFilter)
		{
			if ((int)a == b)
				return true;
		}
		return false;
	}

	private void ReceiveThread()
	{
		StringBuilder xLine = new StringBuilder();
		SerialPort xPort = m_xPort;
		byte[] buf = new byte[256];
		try
		{
			while (!m_bClosing)
			{
				int n;
				try
				{
					n = xPort.Read(buf, 0, buf.Length);
				}
				catch (TimeoutException)
				{
					continue;
				}
				for (int i = 0; i < n; i++)
				{
					if (IsFilter(buf[i]))
					{
						if (xLine.Length > 0)
						{
							string s = xLine.ToString();
							xLine.Length = 0;
							OnRxLine(s);
						}
					}
					else
					{
						xLine.Append((char)buf[i]);
					}
				}
			}
		}
		catch (Exception e)
		{
			if (!m_bClosing)
				OnRxException(e);
		}
	}
}
