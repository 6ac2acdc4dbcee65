/*
 * Draws a numeric captcha. For each position it picks a random digit, records the digit's
 * character in token, and paints that digit's 5x7 bitmap from Digits at four times size. Each
 * digit gets a random dark colour and a small random shift. Random noise pixels are then scattered
 * over the image, which is encoded as PNG into a MemoryStream.
 */
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace WebMes_L8.Core
{
    /// <summary>
    /// 验证码图片：随机数字，画成 PNG（ImageSharp 来自 NPOI 的依赖）。
    /// </summary>
    public static class VerifyTokenHelper
    {
        // 5x7 点阵数字 0-9，每个 35 位，首行在高位。
        static readonly long[] Digits = {
            0x3a33ae62eL, 0x11842108eL, 0x3a211111fL, 0x7c441062eL, 0x8ca97c42L,
            0x7e1e0862eL, 0x1910f462eL, 0x7c2222108L, 0x3a317462eL, 0x3a317844cL,
        };

        /// <summary>
        /// 生成 length 位数字验证码，token 为其文本，返回 PNG 图片流。
        /// </summary>
        public static MemoryStream Create(out string token, int length)
        {
            // Each digit slot is 5 cells of 4 px plus an 8 px gap, so cell = 28. With length 4 the
            // image is 28*4+16 = 128 px wide and 7*4+16 = 44 px high.
            const int scale = 4, cell = 5 * scale + 8, top = 8;
            var random = new Random();
            var chars = new char[length];
            using (var image = new Image<Rgba32>(cell * length + 16, 7 * scale + top * 2))
            {
                for (var y = 0; y < image.Height; y++)
                    for (var x = 0; x < image.Width; x++)
                        image[x, y] = new Rgba32(245, 245, 245);

                for (var i = 0; i < length; i++)
                {
                    var digit = random.Next(10);
                    chars[i] = (char)('0' + digit);
                    // Each channel stays below 120, which keeps digits dark against the light grey
                    // background.
                    var color = new Rgba32((byte)random.Next(120), (byte)random.Next(120), (byte)random.Next(120));
                    // The left edge is the 8 px margin plus up to 3 px of jitter. The vertical
                    // offset ranges from 4 to 12, so the 28 px tall glyph always ends inside the
                    // 44 px image.
                    var left = 8 + i * cell + random.Next(4);
                    var offset = top + random.Next(-4, 5);
                    for (var r = 0; r < 7; r++)
                        for (var c = 0; c < 5; c++)
                        {
                            // Bit 34 is row 0, column 0. Bits then run row by row, left to right,
                            // so row r and column c sit at bit 34 - 5r - c.
                            if ((Digits[digit] >> (34 - r * 5 - c) & 1) == 0) continue;
                            for (var dy = 0; dy < scale; dy++)
                                for (var dx = 0; dx < scale; dx++)
                                    image[left + c * scale + dx, offset + r * scale + dy] = color;
                        }
                }

                // 干扰点。
                for (var n = 0; n < image.Width * image.Height / 12; n++)
                    image[random.Next(image.Width), random.Next(image.Height)] = new Rgba32((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));

                token = new string(chars);
                // After SaveAsPng the stream position is at the end, so a caller reading it must
                // rewind first.
                var stream = new MemoryStream();
                image.SaveAsPng(stream);
                return stream;
            }
        }
    }
}
