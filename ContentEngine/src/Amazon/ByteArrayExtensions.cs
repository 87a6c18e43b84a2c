/*
 * Reads a stream into a byte array sized exactly to its content, growing a working buffer as
 * needed; seekable streams are read from the start and then put back at their old position.
 */
using System;
using System.IO;

namespace Amazon {
    public static class ByteArrayExtensions
    {
        public static byte[] ReadToEnd(Stream stream, int bufferSize)
        {
            long originalPosition = 0;

            // Seekable streams are rewound so the whole content is read, whatever was consumed
            // before; the finally block restores the saved position even if a read throws.
            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] readBuffer = new byte[bufferSize];

                int totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // A full buffer is probed with one extra byte, and the buffer doubles only if
                    // that byte exists. With size 4 and a 6-byte stream, the total goes 4, then 5
                    // in an 8-byte buffer, then 6.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                // Spare capacity is trimmed; the working buffer is returned as is only when the
                // content fills it exactly.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }
    }
}
