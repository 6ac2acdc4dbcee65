/*
 * Provides a default settings document and a reversible byte scrambling, used to read an encoded
 * Config.json and to write appsettings.json backups. Encrypt inverts and reverses the bytes,
 * Base64-encodes them, then inverts and reverses the UTF-8 bytes of that text. Decrypt runs the
 * same steps backwards. Reverse is the shared inversion step.
 */
using System;
using System.Text;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8
{
    public static partial class Config
    {

        /// <summary>
        /// Builds the same shape that LoadConfig reads: a settings object of string values and a
        /// database object with an address.
        /// </summary>
        private static Json Default()
        {
            Json json = Json.NewObject();
            json["hel-nohold"] = "yes";

            Json database = Json.NewObject();
            database["address"] = "127.0.0.1";

            Json root = Json.NewObject();
            root.SetProperty("settings", json);
            root.SetProperty("database", database);
            return root;
        }

        private static byte[] Encrypt(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 1)
            {
                return null;
            }

            string text = Convert.ToBase64String(Reverse(bytes));
            return Reverse(Encoding.UTF8.GetBytes(text));
        }

        private static byte[] Decrypt(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 1)
            {
                return null;
            }

            try
            {
                // The undo order is the reverse of Encrypt: the outer Reverse first, then Base64
                // decoding, then the inner Reverse. Any malformed input lands in the catch and
                // yields null.
                bytes = Reverse(bytes);
                bytes = Convert.FromBase64String(Encoding.UTF8.GetString(bytes));
                bytes = Reverse(bytes);
                return bytes;
            }
            catch
            {
                return null;
            }
        }

        private static byte[] Reverse(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 1)
            {
                return null;
            }

            int length = bytes.Length;
            byte[] array = new byte[length];
            for (int i = 0; i < length; i++)
            {
                // The value 255 - b stays within 0 to 255, so ToByte never overflows. For example,
                // {0x01, 0x02} inverts to {0xFE, 0xFD}, and Array.Reverse gives {0xFD, 0xFE}.
                // Applying Reverse twice restores the input.
                array[i] = Convert.ToByte(255 - bytes[i]);
            }

            Array.Reverse(array);
            return array;
        }

    }
}
