/*
 * Checks IEC 60870-5-101 link frames byte by byte. FrameBuilder.Transmit must build fixed-length
 * frames for requests without data, and variable-length frames around a user-data payload.
 * FrameBuilder.Receive must accept well-formed frames for its own address and flag checksum,
 * address, control and length faults in FrameError. It throws on an unknown start byte or oversize
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Iec101;
using Xunit;

namespace S16Tool.Tests
{
    /// <summary>
    /// The IEC-101 frames of the USB and rear-port link, which cannot run under Mono, checked as
    /// bytes.
    /// </summary>
    public class LinkTests
    {
        [Fact]
        public void TransmitBuildsFixedAndNormalFrames()
        {
            // Fixed frame: start 0x10, control, address, checksum, end 0x16. The checksum is the
            // low byte of control plus address: 0x49 + 0x01 = 0x4A.
            Assert.Equal(new byte[] { 0x10, 0x49, 0x01, 0x4A, 0x16 },
                FrameBuilder.Transmit(1, PrimaryFunctionCode.REQUEST_STATUS_OF_LINK, new List<byte>(), false, false).GetBytes());
            // Here the checksum is 0x7B + 0x01 = 0x7C.
            Assert.Equal(new byte[] { 0x10, 0x7B, 0x01, 0x7C, 0x16 },
                FrameBuilder.Transmit(1, PrimaryFunctionCode.REQUEST_USER_DATA_CLASS2, new List<byte>(), true, true).GetBytes());
            var asdu = new List<byte> { 0xEE, 0x1C };
            // Two ASDU bytes plus the 18 bytes of the string with its terminating zero make 20
            // bytes of user data.
            asdu.AddRange(Encoding.UTF8.GetBytes("device://deviceId\0"));
            byte[] frame = FrameBuilder.Transmit(1, PrimaryFunctionCode.SEND_USER_DATA, asdu, true, true).GetBytes();
            // The length byte, sent twice, counts control, address and user data: 1 + 1 + 20 = 22
            // = 0x16.
            Assert.Equal(new byte[] { 0x68, 0x16, 0x16, 0x68, 0x73, 0x01 }, frame.Take(6));
            // The frame ends with its checksum byte and the end byte 0x16.
            Assert.Equal(new byte[] { 0xA3, 0x16 }, frame.Skip(frame.Length - 2));
            // A 2060-byte payload is refused with an exception instead of producing a frame.
            Assert.Throws<ArgumentOutOfRangeException>(() => FrameBuilder.Transmit(1, PrimaryFunctionCode.SEND_USER_DATA, new List<byte>(new byte[2060]), true, true));
        }

        [Fact]
        public void ReceiveAcceptsOnlyValidFramesForTheOwnAddress()
        {
            Iec101Frame status = FrameBuilder.Receive(1, new byte[] { 0x10, 0x0B, 0x01, 0x0C, 0x16 });
            Assert.False(status.FrameError);
            Assert.Equal(0x0B, status.FunctionCode);
            // The single byte 0xE5 is accepted as a valid frame as well.
            Assert.False(FrameBuilder.Receive(1, new byte[] { 0xE5 }).FrameError);

            // A variable frame carrying three user-data bytes; 0x08 + 0x01 + 0xEF + 0x1C + 0x00 =
            // 0x114, whose low byte 0x14 is the checksum.
            Iec101Frame data = FrameBuilder.Receive(1, new byte[] { 0x68, 0x05, 0x05, 0x68, 0x08, 0x01, 0xEF, 0x1C, 0x00, 0x14, 0x16 });
            Assert.False(data.FrameError);
            Assert.Equal(new byte[] { 0xEF, 0x1C, 0x00 }, data.UserData);

            // The same frame with the checksum off by one.
            Assert.True(FrameBuilder.Receive(1, new byte[] { 0x68, 0x05, 0x05, 0x68, 0x08, 0x01, 0xEF, 0x1C, 0x00, 0x15, 0x16 }).FrameError);
            // A valid frame for address 1, received by address 2.
            Assert.True(FrameBuilder.Receive(2, new byte[] { 0x68, 0x05, 0x05, 0x68, 0x08, 0x01, 0xEF, 0x1C, 0x00, 0x14, 0x16 }).FrameError);
            // The checksum still adds up (0x03 + 0x01 + 0xEF + 0x1C = 0x10F, low byte 0x0F), so
            // only the control byte makes this an error.
            Assert.True(FrameBuilder.Receive(1, new byte[] { 0x68, 0x05, 0x05, 0x68, 0x03, 0x01, 0xEF, 0x1C, 0x00, 0x0F, 0x16 }).FrameError);
            // The declared length of 6 does not match the 5 bytes present.
            Assert.True(FrameBuilder.Receive(1, new byte[] { 0x68, 0x06, 0x06, 0x68, 0x08, 0x01, 0xEF, 0x1C, 0x00, 0x14, 0x16 }).FrameError);
            // An unknown start byte, and below an input of 2070 bytes, throw rather than setting
            // FrameError.
            Assert.Throws<InvalidOperationException>(() => FrameBuilder.Receive(1, new byte[] { 0x42, 0x00 }));
            Assert.Throws<InvalidOperationException>(() => FrameBuilder.Receive(1, new byte[2070]));
        }
    }
}
