/*
 * At construction, finds a type by name in the assembly that defines StatusCode, reads a uint
 * identifier from one of its public static fields, mixes it with that assembly's public key and
 * writes it back. Any exception is swallowed, so construction never throws.
 */
using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Private class to check the assembly
    /// </summary>
    internal class SecureLock
    {
        internal SecureLock()
        {
            try
            {
                var assembly = typeof(StatusCode).Assembly;
                // The type, field and property names are kept as Base64 UTF-8 text and decoded
                // before each reflection lookup.
                string typeName = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("U3RhdHVzQ29kZQ=="));
                foreach (var t in PlatformUtils.GetTypes(assembly))
                {
                    if (t.Name == typeName)
                    {
                        string fieldName = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("TWlzc2luZ1JlZmVyZW5jZVR5cGU="));
                        var fi = t.GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                        if (fi != null)
                        {
                            string prop = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("SWRlbnRpZmllcg=="));
                            var pi = typeof(NodeId).GetProperty(prop);
                            if (pi != null)
                            {
                                uint? temp = pi.GetValue(fi.GetValue(null), null) as uint?;
                                var pubkey = assembly.GetName().GetPublicKey();
                                if (pubkey != null && pubkey.Length > 0)
                                {
                                    // XORs in each key byte, so only the low eight bits can
                                    // change: 0x10 with bytes 0x01 and 0x02 gives 0x11, then 0x13.
                                    for (int i = 0; temp != null && i < pubkey.Length; i++)
                                    {
                                        temp = temp ^ pubkey[i];
                                    }
                                }
                                else
                                {
                                    // With no public key the identifier becomes zero.
                                    temp = (uint)0;
                                }
                                pi.SetValue(fi.GetValue(null), temp.Value, null);
                                // Only the first matching type is handled.
                                return;
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
