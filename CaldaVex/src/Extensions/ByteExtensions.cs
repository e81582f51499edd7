/*
 * Turns bytes into lowercase hex text, two characters per byte, so { 0x0A, 0xFF } gives "0aff".
 */
using System.Text;

namespace CaldaVex.Extensions
{
    public static class ByteExtensions
    {
        public static string ToHexString(this byte[] byteArray)
        {
            var builder = new StringBuilder(byteArray.Length * 2);
            foreach (byte b in byteArray)
            {
                builder.AppendFormat("{0:x2}", b);
            }
            return builder.ToString();
        }
    }
}
