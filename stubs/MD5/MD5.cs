// Replacement of the MD5 helper library the game signs its requests with, handing on to System.Security.Cryptography.
using System;
using System.IO;
using System.Reflection;

namespace MD5
{
    public class MD5
    {
        /// <summary>MD5 of the running program's file, as "AB-CD-...".</summary>
        public string FingerPrint
        {
            get
            {
                Assembly app = Assembly.GetEntryAssembly() ?? typeof(MD5).Assembly;
                return BitConverter.ToString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(app.Location)));
            }
        }
    }
}
