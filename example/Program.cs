using System;
using System.IO;
using System.Linq;
using SpareLib.WindowsSharing;

namespace SpareLib.WindowsSharing.Example
{
    /// <summary>
    /// Shares each folder named on the command line, lists every share, then removes the ones it made
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example
        /// </summary>
        /// <param name="args">The folders to share</param>
        public static void Main(string[] args)
        {
            foreach (string folder in args)
            {
                Console.WriteLine(folder + ": " + WindowsShares.createShare(folder));
            }

            string[] folders = args.Select(folder => Path.GetFullPath(folder)).ToArray();
            foreach (Share share in WindowsShares.getAllShares(true))
            {
                Console.WriteLine(share.Name + " " + share.LocalPath + " shared: " + share.isProperlyShared() +
                    " authorized: " + share.isProperlyAuthorized());
                if (folders.Contains(share.LocalPath))
                {
                    WindowsShares.removeShare(share.Name, share.LocalPath);
                }
            }
            Console.WriteLine(WindowsShares.getAllShares(true).Length + " shares left");
        }
    }
}
