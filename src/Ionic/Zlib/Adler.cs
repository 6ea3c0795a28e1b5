/*
 * Computes the Adler-32 checksum of a byte range, continuing from an earlier checksum value. The
 * value packs two 16-bit running sums. The low half is 1 plus the sum of the bytes. The high half
 * is the sum of each successive low-half value. Both halves are reduced modulo BASE.
 */
namespace Ionic.Zlib
{
    public sealed class Adler
    {
        public static uint Adler32(uint adler, byte[] buf, int index, int len)
        {
            if (buf == null)
            {
                // A null buffer returns 1, the starting Adler-32 value, whatever adler was passed
                // in.
                return 1;
            }
            // Splits the incoming checksum into its two running sums, so a checksum can be fed
            // back to extend it over more data. Example: Adler32(1, {0x61}, 0, 1) gives sum1 = 1 +
            // 97 = 98 and sum2 = 0 + 98 = 98, and returns 0x00620062.
            uint sum1 = adler & 65535u;
            uint sum2 = adler >> 16 & 65535u;
            while (len > 0)
            {
                // NMAX is the longest run that can be summed before the 32-bit sums could
                // overflow, so the modulo only has to run once per block, not once per byte.
                int blockLength = (len < Adler.NMAX) ? len : Adler.NMAX;
                len -= blockLength;
                // The loop is unrolled to 16 bytes per pass. The do-while below then handles the 0
                // to 15 bytes left over.
                while (blockLength >= 16)
                {
                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;

                    sum1 += buf[index++];
                    sum2 += sum1;
                    blockLength -= 16;
                }
                if (blockLength != 0)
                {
                    do
                    {
                        sum1 += buf[index++];
                        sum2 += sum1;
                    }
                    while (--blockLength != 0);
                }
                sum1 %= Adler.BASE;
                sum2 %= Adler.BASE;
            }
            return sum2 << 16 | sum1;
        }

        private static readonly uint BASE = 65521u;

        private static readonly int NMAX = 5552;
    }
}
