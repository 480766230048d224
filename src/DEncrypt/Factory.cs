/*
 * Hands out one shared encoder object per configuration name and creates it on first request.
 * EncryptProvider.Instance looks up the entry, Reflection.CreateObject builds its ClassName, and
 * the result is cast to the requested interface and cached. Each of the three interface kinds has
 * its own static dictionary and its own lock, so one name can map to a different object for each
 * kind. The parameterless overloads just pass fixed names, while GetInstance uses the unnamed
 * provider lookup and a single fixed key.
 */
using System.Collections.Generic;
using System.Text;
using Common.Framework;

namespace Common.DEncrypt
{
    public class Factory
    {
        private static Dictionary<string, IEncrypt> dicIEncrypt = new Dictionary<string, IEncrypt>();
        private static Dictionary<string, IEncryptUnRe> dicIEncryptUnRe = new Dictionary<string, IEncryptUnRe>();
        private static Dictionary<string, IEncryptRe> dicIEncryptRe = new Dictionary<string, IEncryptRe>();
        public static IEncryptRe GetInstanceRe(string name)
        {
            // The lock is held across both the check and the Add. Without it, two threads asking
            // for the same new name could both build an encoder, and the second Add would throw a
            // duplicate-key exception.
            lock (dicIEncryptRe)
            {
                if (dicIEncryptRe.ContainsKey(name))
                {
                    return dicIEncryptRe[name];
                }
                else
                {
                    EncryptProvider provider = EncryptProvider.Instance(name);
                    // If the configured class does not implement IEncryptRe, the cast throws
                    // before Add runs. Nothing is cached, so the next call for that name tries
                    // again from the configuration.
                    IEncryptRe Encoder = (IEncryptRe)Common.Framework.Reflection.CreateObject(provider.ClassName);
                    dicIEncryptRe.Add(name, Encoder);
                    return Encoder;
                }
            }
        }
        public static IEncryptUnRe GetInstanceUnRe(string name)
        {
            lock (dicIEncryptUnRe)
            {
                if (dicIEncryptUnRe.ContainsKey(name))
                {
                    return dicIEncryptUnRe[name];
                }
                else
                {
                    EncryptProvider provider = EncryptProvider.Instance(name);
                    IEncryptUnRe Encoder = (IEncryptUnRe)Common.Framework.Reflection.CreateObject(provider.ClassName);
                    dicIEncryptUnRe.Add(name, Encoder);
                    return Encoder;
                }
            }
        }
        public static IEncryptRe GetInstanceRe()
        {
            return GetInstanceRe("EncryptRe");
        }
        public static IEncryptUnRe GetInstanceUnRe()
        {
            return GetInstanceUnRe("EncryptUnRe");
        }
        public static IEncrypt GetInstance()
        {
            lock (dicIEncrypt)
            {
                // A single fixed key holds the one default instance, kept in its own dictionary
                // apart from the named kinds.
                if (dicIEncrypt.ContainsKey(""))
                {
                    return dicIEncrypt[""];
                }
                else
                {
                    EncryptProvider provider = EncryptProvider.Instance();
                    IEncrypt Encoder = (IEncrypt)Common.Framework.Reflection.CreateObject(provider.ClassName);
                    dicIEncrypt.Add("", Encoder);
                    return Encoder;
                }
            }
        }
    }
}
