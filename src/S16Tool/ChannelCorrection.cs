using System;


namespace S16Tool
{
	/// <summary>
	/// Объект этого класса получает на вход массив байтов длиной <see cref="ChannelCorrection.SIZE"/>, 
	/// представляющий собой настройки для одного аналогового канала и разбирает его по структуре.
	/// </summary>
	/// 
	public class ChannelCorrection
	{
		
		// Размер параметров данного канала во flash-памяти контроллера (байт)
		public const int SIZE = 132;
		
		// Таблица цифровых ID установленных железок для данного канала
		// Если в системе стоит только эта железка - то возвращается: 0xFF (т. е. заполнено только 1-е поле)
		// Если в системе стоит эта и ещё какая-то железка - возвращается ID той, что дальше по схеме: 0х0F (поля 1-е и 3-е)
		// Если в системе стоит эта, ещё какая-то и ещё, ещё - возвращается: 0x4F (поля 1, 3 и 7)
		// ВНИМАНИЕ! Поле 1-е - это поле ID данной железки, поля 3-е и дальше - ID следующих по схеме железок
		private readonly byte hwMask;
		
		// Регистр PLD-ПЛИС - данные мультиплексирования данного канала
		// Disable - 0x7F или (1 << 7)
		// Поля : B_16ch, B_4ch , C_A_ext, A[4:0]
		// B_16ch - 16-канальный программируемый мультиплексор (0, 1, 2, 3, 4, S)
		// B_4ch  - один из четырёх блоков мультиплексора (0, 1, 2, 3)
		// A[4:0] - канал, который попадает для измерения на АЦП (0...3 - монополярные, 4...11 - дифференциальные)
		private readonly byte regPld;
		
		// Тип входа (биполярный, монополярный)
		private readonly AnalogType inputType;
		
		// Диапазон измерений данного канала
		private readonly byte range;
		
		// Данные для каждого из четырёх диапазонов измерений
		private readonly RangeCorrection[] ranges = new RangeCorrection[4];
		
		/// <summary>
		/// Throws CorrectionException before touching any field when the array is not exactly SIZE
		/// bytes, so a short or long block never yields a partly filled object.
		/// </summary>
		public ChannelCorrection(byte[] rawData)
		{
			// Проверяем на длину входного массива
			if (rawData.Length != SIZE)
			{
				throw new CorrectionException(
					String.Format(Strings.T("Invalid length of array. Expected: {0} bytes, but was: {1} bytes"), SIZE, rawData.Length));
			}
			
			// Layout: bytes 0..3 are the header fields, then four 32-byte range blocks from offset
			// 4; 4 + 4 * 32 = 132 = SIZE.
			hwMask = rawData[0];
			regPld = rawData[1];
			// The byte is cast unchecked, so a value with no AnalogType member still passes
			// through as a raw enum value.
			inputType = (AnalogType)rawData[2];
			range = rawData[3];

			// Чтение и обработка данных о настройках диапазонов
			for (int r = 0; r < 4; r++)
			{
				// Получение собственных данных о поправках для диапазона
				byte[] raw = new byte[32];
				// Range r is taken from bytes 4 + r * 32 up to 35 + r * 32, e.g. range 2 reads
				// bytes 68..99; each RangeCorrection gets its own copy.
				Array.Copy(rawData, 4 + r * 32, raw, 0, 32);
				ranges[r] = new RangeCorrection(raw);
			}
		}
		
		public byte HwMask
		{
			get { return hwMask; }
		}
		
		public byte RegPld
		{
			get { return regPld; }
		}
		
		public AnalogType InputType
		{
			get { return inputType; }
		}
		
		public byte Range
		{
			get { return range; }
		}
		
		/// <summary>
		/// Returns the internal array itself, so callers can replace its elements despite the
		/// readonly field.
		/// </summary>
		public RangeCorrection[] RangeCorrections
		{
			get { return ranges; }
		}
	}
}
