using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace S16Tool
{
	/// <summary>
	/// Класс для работы с последовательным портом.
	/// </summary>
	internal class SerialComm : CommunicationPort
	{
		SerialPort itsSerialPort;
		AutoResetEvent dataReceived;
		
		int readTimeout; // В мс !
		int extraTimeout;
		
		public SerialComm(string port, int baud)
		{
			itsSerialPort = new SerialPort(port, baud);
			itsSerialPort.DataReceived += itsSerialPort_DataReceived;
			
			// The timeout depends on the baud rate, so it is recomputed whenever BaudRate is set.
			readTimeout = CalculateTimeout(this.BaudRate);
			extraTimeout = 0;
		}
		
		public bool IsOpen
		{
			get
			{
				return itsSerialPort.IsOpen;
			}
		}
		
		/// <summary>
		/// Таймаут чтения ответа от устройства, в мс.
		/// </summary>
		/// 
		public int ReadTimeout
		{
			get
			{
				return readTimeout;
			}
			// The setter ignores its value; the read timeout only changes through BaudRate.
			set
			{
			}
		}
		
		public TimeSpan ExtraTimeout
		{
			set
			{
				// Applies to the next Read only; Read resets it to zero after a successful wait.
				extraTimeout = (int)value.TotalMilliseconds;
			}
		}
		
		public Parity Parity
		{
			get
			{
				return itsSerialPort.Parity;
			}
			set
			{
				itsSerialPort.Parity = value;
			}
		}
		
		public bool DtrEnable
		{
			get
			{
				return itsSerialPort.DtrEnable;
			}
			set
			{
				itsSerialPort.DtrEnable = value;
			}
		}

        public int BytesToRead
        {
            get
            {
                return itsSerialPort.BytesToRead;
            }
        }
		
		public int BaudRate
		{
			get
			{
				return itsSerialPort.BaudRate;
			}
			set
			{
				itsSerialPort.BaudRate = value;
				this.readTimeout = CalculateTimeout(this.BaudRate);
			}
		}

        public int Address { get; set; }

		public void Open()
		{
			// The event is created here, not in the constructor, so Read and Close need Open to
			// have run first.
			dataReceived = new AutoResetEvent(false);
			itsSerialPort.Open();
		}
		
		public void DiscardInBuffer()
		{
			itsSerialPort.DiscardInBuffer();
		}
		
		public void Close()
		{
			itsSerialPort.Close();
			dataReceived.Dispose();
		}
		
		/// <summary>
		/// Отправка массива байтов в порт.
		/// </summary>
		/// <param name="data">Массив байтов для отправки в порт</param>
		/// 
		public void Write(byte[] data)
		{
			itsSerialPort.Write(data, 0, data.Length);
			// Blocks until the driver's output buffer is empty, so the reply wait in Read starts
			// after the request has left the PC.
			while (itsSerialPort.BytesToWrite > 0)
			{
				Thread.Sleep(1);
			}
		}
		
		/// <summary>
		/// Получение массива байтов с последовательного порта.
		/// </summary>
		/// <returns>Считанные байты</returns>
		/// 
		public byte[] Read()
		{
			// Waits for the first DataReceived signal only; bytes still arriving after that are
			// left for the next Read.
			if (!dataReceived.WaitOne(readTimeout + extraTimeout))
			{
				throw new IOException(Strings.T("Serial port read timed out"));
			}
			
			// Сбрасываем значение дополнительного таймаута
			extraTimeout = 0;
			
			int bytesToRead = itsSerialPort.BytesToRead;
			byte[] data = new byte[bytesToRead];
			
			// A signal with nothing to read yields an empty array rather than an exception.
			if (bytesToRead == 0)
			{
				return data; // Если прилетел пустой массив, удовлетворяем запрос пустым массивом
			}
			
			itsSerialPort.Read(data, 0, data.Length);
			
			return data;
		}
		
		private void itsSerialPort_DataReceived(object sender, EventArgs e)
		{
			// The notification runs on a pool thread and may come after Close disposed the event.
			try
			{
				dataReceived.Set();
			}
			catch (ObjectDisposedException)
			{
			}
		}
		
		private static int CalculateTimeout(int baudrate)
		{
			// Milliseconds inversely proportional to baud rate: 9600 baud gives 41380000 / 9600 =
			// 4310 ms, 115200 gives 359 ms. A zero baud rate would throw DivideByZeroException.
			return 41380000 / baudrate;
		}
	}
}
