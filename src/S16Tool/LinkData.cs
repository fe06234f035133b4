/*
 * Holds a byte list meant for RS-485 plus an extra reply timeout.
 */
using System;
using System.Collections.Generic;

namespace S16Tool
{
    public class LinkData
    {
        private readonly List<byte> itsData; // Байты, которые предполагается отправить по RS-485
        private readonly TimeSpan itsExtraTimeout; // Дополнительный таймаут ожидания ответа от шлюза

        /// <summary>
        /// The list reference is stored as given, so later changes to it show through Data.
        /// </summary>
        public LinkData(List<byte> data, TimeSpan timeout)
        {
            itsData = data;
            itsExtraTimeout = timeout;
        }

        public List<byte> Data
        {
            get
            {
                return itsData;
            }
        }

        public TimeSpan ExtraTimeout
        {
            get { return itsExtraTimeout; }
        }
    }
}
