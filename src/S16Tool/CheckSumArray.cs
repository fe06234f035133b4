/*
 * Builds a checksum as a list of segment sums: AddBytes cuts data into chunks of at most
 * MAXIMUM_CHK_SEGMENT bytes and sums each one, AddSegment appends a sum computed elsewhere, and
 * Value adds all segments together.
 */
using System.Collections.Generic;

namespace S16Tool
{
	public class CheckSumArray
	{
		private List<uint> chk = new List<uint>();

		public CheckSumArray()
		{
		}

		public CheckSumArray(byte[] data)
		{
			AddBytes(data);
		}

		public uint Value
		{
			get
			{
				uint sum = 0;
				foreach (uint segment in chk)
					sum += segment;
				return sum;
			}
		}

		public void AddBytes(byte[] data)
		{
			var queue = new Queue<byte>(data);
			while (queue.Count > 0)
			{
				int count = queue.Count < FileManager.FileRecord.MAXIMUM_CHK_SEGMENT ? queue.Count : FileManager.FileRecord.MAXIMUM_CHK_SEGMENT;
				uint segment = 0;
				for (int i = 0; i < count; i++)
					segment += queue.Dequeue();
				chk.Add(segment);
			}
		}

		public void AddSegment(uint segmentChecksum)
		{
			chk.Add(segmentChecksum);
		}
	}
}
