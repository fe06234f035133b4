using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace S16Tool
{
	/// <summary>
	/// Класс для работы с TCP/IP-портом для Ethernet-соединения.
	/// ВНИМАНИЕ! Рассчитан для работы с Евро-шлюзом. Устройство, подключённое к локальной сети, работать не будет!
	/// </summary>
	/// 
	public class TcpPort : CommunicationPort
	{
		// Размер буфера данных (Eurogateway свой буфер не имеет, поэтому буфер на стороне ПК с запасом)
		public const int BUFFER_SIZE = 0x2000; // 8 килобайт
		
		// Что бы ни значила эта константа, она возвращается операционной системой по истечении таймаута в нашем случае
		private const int WSAETIMEDOUT = 10060;
		
		// Таймаут подключения к удалённому устройству (один Eurogateway)
		private const int CONNECT_TIMEOUT = 1000;
		
		private readonly IPEndPoint remoteEndPoint;
		private TcpClient itsClient;
		private NetworkStream itsStream;
		
		int readTimeout;

        private const int EUROGATEWAY_PORT = 2418;
		
		/// <summary>
		/// Only the address is configurable; the port is always EUROGATEWAY_PORT.
		/// </summary>
		public TcpPort(IPAddress address)
		{
			remoteEndPoint = new IPEndPoint(address, EUROGATEWAY_PORT);
			itsClient = new TcpClient();
		}
		
		public bool IsOpen
		{
			get
			{
				return itsClient.Connected;
			}
		}
		
		public int ReadTimeout
		{
			get
			{
				return readTimeout;
			}
			// Stored even before connecting, so Open can apply it to the stream created later.
			set
			{
				readTimeout = value;
				if (itsStream != null && itsStream.CanTimeout)
				{
					itsStream.ReadTimeout = value;
				}
			}
		}

        /// <summary>
        /// Возвращает адрес Евро-шлюза, с которым работаем.
        /// </summary>
		public IPAddress Address
		{
			get
			{
				return remoteEndPoint.Address;
			}
		}
		
		/// <summary>
		/// Подключение к Евро-шлюзу.
		/// </summary>
		public void Open()
		{
			// A disconnected TcpClient is closed and replaced instead of reused for a new connection.
			if (!itsClient.Connected)
			{
				// Если соединения не установлено - инициализируем новый объект, чтобы он мог установить соединение
				// (старый мог сохранить в себе какие-то остатки от прошлого соединения,мешающие новому)
				itsClient.Close();
				itsClient = new TcpClient();
			}

            // Подключаемся к шлюзу с таймаутом CONNECT_TIMEOUT
            IAsyncResult connectResult = itsClient.BeginConnect(remoteEndPoint.Address, remoteEndPoint.Port, null, null);
            // BeginConnect plus a wait handle bounds the connect time to CONNECT_TIMEOUT ms; on
            // timeout the pending attempt is left to the next Open or Close, which close it, and a
            // SocketException with WSAETIMEDOUT is thrown.
            if (!connectResult.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
            {
                throw new SocketException(WSAETIMEDOUT);
            }
            // EndConnect rethrows any connection error raised by the asynchronous attempt.
            itsClient.EndConnect(connectResult);

            itsStream = itsClient.GetStream();

			// Необходимо, так как после обмена с одной из групп Евро-шлюза(внутренняя линия RS-485) устройство
			// перестаёт отвечать на запросы, не выполнив itsStream.Write(). Никакие исключения при этом не возникают.
			if (readTimeout > 0)
			{
				itsStream.ReadTimeout = readTimeout;
			}
		}
		
		/// <summary>
		/// Отключение от Евро-шлюза.
		/// </summary>
		public void Close()
		{
			// После метода itsClient.Close() вызовы itsStream.Write() и itsStream.Read() выдают исключение ObjectDisposedException
			// Это намеренно заложено разработчиками .NET
			// После повторного вызова itsClient.Connect() поток пересоздаётся, поэтому надо захватывать его в Write и Read заново
			
			itsClient.Close();
		}
		
		/// <summary>
		/// Отправка данных на устройство.
		/// </summary>
		/// <param name="data">Сформированный по протоколу массив байтов для отправки</param>
		/// 
		public void Write(byte[] data)
		{
			// Null only before the first successful Open; after Close the stream remains set and
			// surfaces as ObjectDisposedException instead.
			if (itsStream == null)
			{
				throw new IOException(Strings.T("Client is not connected to the remote TCP host"));
			}
			
			try
			{
				itsStream.Write(data, 0, data.Length);
			}
			catch (ObjectDisposedException)
			{
				throw new IOException(Strings.T("Network stream has already been closed"));
			}
		}
		
		/// <summary>
		/// Считывает очередной пакет данных, поступивший от Eurogateway-устройства.
		/// </summary>
		/// <returns>Поступивший массив байтов</returns>
		/// <exception cref="IOException">Вызывается, если в данный момент не установлено соединение или обрыв соединения в поток</exception>
		/// 
		public byte[] Read()
		{
			if (itsStream == null)
			{
				throw new IOException(Strings.T("Client is not connected to the remote TCP host"));
			}
			
			// A single Read returns whatever has arrived so far, at most BUFFER_SIZE bytes; a
			// longer reply needs more calls.
			byte[] data = new byte[BUFFER_SIZE];
			int bytesRead = 0;
			
			try
			{
				// По дефолту вызывается с таймаутом в неопределённое время
				bytesRead = itsStream.Read(data, 0, data.Length);
				// Zero bytes from a blocking read means the peer closed the connection, so it is
				// reported as an error rather than an empty packet.
				if (bytesRead == 0)
				{
					// Обработка обрыва соединения (т.н. 0-bytes recieve)
					throw new IOException(Strings.T("Network stream has been closed by the remote device"));
				}
			}
			catch (ObjectDisposedException)
			{
				// Обработка Read(), осуществлённого между Close() и Open()
				throw new IOException(Strings.T("Network stream has already been closed"));
			}
			
			// Trims the 8 KB buffer to the bytes actually received.
			Array.Resize(ref data, bytesRead);
			return data;
		}
		
		/// <summary>
		/// Возвращает true, если получены данные или true, при попытке получения данных, если данные доступны.
		/// </summary>
		/// <returns>True, если получены данные или true, при попытке получения данных, если данные доступны</returns>
		public bool IsDataAvailable()
		{
			if (itsStream == null || !itsStream.CanRead)
			{
				// Если соединение закрыто - данных не ждём
				return false;
			}
			
			// Does not block; only reports bytes already buffered on the socket.
			if (itsStream.DataAvailable)
			{
				return true; // Поступили данные
			}
			else
			{
				return false; // Поступлений данных нет
			}
		}
	}
}
