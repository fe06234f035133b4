/*
 * Boots a Blackfin CPU over a serial port by streaming a loader file to it. ExecuteAsync starts a
 * background thread, which posts OperationStarted through the given context, runs Execute and then
 * posts OperationFinished. PerformRequest waits for uiReady and checks the file with
 * CheckLoaderFile before DoBootProcess. DoBootProcess opens the port, sends 0x40 and expects a
 * 4-byte reply starting with 0xBF, then sends each block header and its payload in chunks of up to
 * 1024 bytes, raising progress events. Failures are logged and the port is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using S16Tool;
using FileManager;

namespace UserRequests
{
	internal sealed class UartBoot : UserRequest
	{
		public event Action<float>             StepEvent;
		public event SendOrPostCallback        OperationFinished;
		public event SendOrPostCallback        OperationStarted;
		
		public UartBoot(CommunicationPort port, string uartFile, System.Threading.ManualResetEvent ready)
		{
			this.uartFile = uartFile;
			uiReady       = ready;
			
			// The cast throws InvalidCastException if the port is not a SerialComm.
			itsPort = (SerialComm)port;
			itsPort.Parity = System.IO.Ports.Parity.None;
		}
		
		public void ExecuteAsync(System.Threading.SynchronizationContext context)
		{
			// The context must be stored before the thread starts, since both event raisers post
			// through it.
			itsSychronizationContext = context;
			
			System.Threading.Thread thread = new System.Threading.Thread(AsyncExecuteMethod);
			thread.IsBackground = true;
			thread.Start();
		}
		
		protected override bool PerformRequest()
		{
			// Blocks the worker thread until the ready event is signalled.
			uiReady.WaitOne();
			if (!FileManager.FileOperations.CheckLoaderFile(uartFile))
			{
				return false;
			}
			try
			{
				// A false result from DoBootProcess has already been logged, and the port closed,
				// inside that method.
				if (DoBootProcess())
				{
					Log.General(Strings.T("UART boot successfully completed"));
					return true;
				}
			}
			catch (UnauthorizedAccessException e)
			{
				ErrorAndClose(e.Message);
			}
			catch (IOException e)
			{
				ErrorAndClose(e.Message);
			}
			catch( InvalidOperationException e)
			{
				ErrorAndClose(e.Message);
			}

			return false;
		}
		
		private void AsyncExecuteMethod()
		{
			OnRaiseOperationStarted();
			Execute();
			OnRaiseOperationFinished();
		}
		
		/// <summary>
		/// Unlike the start and finish events, StepEvent is invoked directly on the worker thread
		/// and not posted through the context.
		/// </summary>
		void OnRaiseStepEvent(float value)         
		{
			if(StepEvent != null) 
			{
				StepEvent(value);
			}
		}

		void OnRaiseOperationStarted()
		{
			if (OperationStarted != null)
			{
				itsSychronizationContext.Post(OperationStarted, this);
			}
		}
		
		void OnRaiseOperationFinished()
		{
			if(OperationFinished != null)
			{
				itsSychronizationContext.Post(OperationFinished, this);
			}
		}
		
		bool DoBootProcess()
		{	
			if (!itsPort.IsOpen)
			{
				itsPort.Open();
			}
			
			Log.General(Strings.T("Checking Blackfin CPU UART boot mode..."));
			SendData(new byte[] {0x40});
			ReadData();
			
			if (receivedData.Count == 0)
			{
				ErrorAndClose(Strings.T("No answer received from Blackfin"));
				return false;
			}
			// Only a reply of exactly 4 bytes whose first byte is 0xBF is accepted.
			if (receivedData.Count != 4 || receivedData[0] != 0xBF)
			{
				ErrorAndClose(Strings.T("Wrong answer received from Blackfin"));
				return false;
			}
			Log.General("...OK");

			Log.General(Strings.T("Downloading file...") + uartFile);
			List<byte> buffer = ReadFileToBuffer(uartFile);
			SendLoaderFile(buffer);
			Log.General(Strings.T("File download finished ({0} bytes)", buffer.Count));
			
			itsPort.Close();
			return true;
		}
		
		void SendData(byte[] data)
		{
			itsPort.Write(data);
			Log.LinkOut(data);
		}
		
		private void ReadData()
		{
			byte[] message = itsPort.Read();
			
			if (message.Length == 0)
			{
				// An empty read leaves receivedData empty and logs nothing.
				receivedData = new List<byte>();
				return;
			}
			
			receivedData = new List<byte>(message);
			Log.LinkIn(message);
		}
		
		private void SendLoaderFile(List<byte> buffer)
		{
			OnRaiseStepEvent(0);
			ushort flags;
			uint payLoadLength;
			const ushort LOADER_UNSCRAMBLED_PAYLOAD_BITMASK = 0x1000;
			const ushort LOADER_TYPE_HW_TEST_BINARY_BITMASK = 0x0100;	// HP3 and downwards platforms.
			const ushort LOADER_TYPE_INITIALIZATION_BITMASK = 0x0800;
			const uint SPLIT_PAYLOADS_THRESHOLD = 10000;
			
			int i = 0;
			while (i < buffer.Count)
			{
				byte[] header = buffer.GetRange(i,16).ToArray();
				i = i + 16;
				SendData(header);
				flags = BitConverter.ToUInt16(header, 0);
				payLoadLength = BitConverter.ToUInt32(header, 8);
				// The payload is sent only when neither bit 0x1000 nor bit 0x100 is set; otherwise
				// the next header is read straight after this one. Example: a 2500-byte payload
				// goes out as chunks of 1024, 1024 and 452 bytes.
				if((flags & (LOADER_UNSCRAMBLED_PAYLOAD_BITMASK | LOADER_TYPE_HW_TEST_BINARY_BITMASK)) == 0)
				{
					for(int offset = 0; offset < payLoadLength; )
					{
						int chunkLength = MAX_UART_PACK;
						if(chunkLength + offset > payLoadLength)
						{
							chunkLength = Convert.ToInt32(payLoadLength) - offset;
						}
						byte[] chunk = buffer.GetRange(i, chunkLength).ToArray();
						offset = offset + chunkLength;
						i = i + chunkLength;
						SendData(chunk);
						// Progress is the share of buffer bytes sent so far, header bytes
						// included.
						OnRaiseStepEvent(100f * i / buffer.Count);
					}
				}
				
				// A 50 ms pause follows each block.
				System.Threading.Thread.Sleep(50);
				
				// Initialization blocks, and hardware-test blocks over 10000 bytes, get a further
				// 100 ms, for 150 ms in all.
				if( (flags & LOADER_TYPE_INITIALIZATION_BITMASK) != 0 ||
				   ((flags & LOADER_TYPE_HW_TEST_BINARY_BITMASK) != 0 && payLoadLength > SPLIT_PAYLOADS_THRESHOLD ) )
				{
					// Blackfin takes a time to verify signature and correctly initialize its timing; otherwise init and spi test will fail
					System.Threading.Thread.Sleep(100);
				}
			}
			OnRaiseStepEvent(100f);
		}
		
		private List<byte> ReadFileToBuffer(string filePath)
		{
			List<byte> buffer = new List<byte>();
			
			using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
			{
				// The whole file is read into memory at once, with its length cast to int.
				buffer.AddRange(br.ReadBytes((int)br.BaseStream.Length));
			}
			
			return buffer;
		}
		
		/// <summary>
		/// Logs the message and closes the port ignoring close errors. OperationFinished is
		/// posted once, by AsyncExecuteMethod afterwards.
		/// </summary>
		void ErrorAndClose (string message)
		{
			Log.General(message);
			
			try
			{
				itsPort.Close();
			}
			catch (IOException e)
			{
				Log.General(e.Message.TrimEnd(new char[] {'\n', '\r'}));
			}
			catch (UnauthorizedAccessException e)
			{
				Log.General(e.Message);
			}
		}
		
		private const int MAX_UART_PACK = 1024;
		
		private readonly string            uartFile;
		
		private readonly SerialComm itsPort;
		private System.Threading.SynchronizationContext itsSychronizationContext;
		
		/// <summary>
		/// Replaced on each ReadData call and empty when nothing arrived.
		/// </summary>
		private List<byte> receivedData;
		
		private readonly System.Threading.ManualResetEvent uiReady;
	}
}
