/*
 * Derives a player level from a saved options file: the file is read whole, decoded as UTF-7, and
 * a level from 0 to 6 is computed from its first sixteen characters if a sum test on them passes.
 * A missing or short file, a failed test or an exception yields 0.
 */
using System;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework;
using Prilerel;

namespace SpaceMiner
{
    public class PlayerInfo : IPlayerMod
    {
        public int PlayerLevel
        {
            get
            {
                int upgradeIndex = 0;
                // Backslashes are swapped for the platform's separator so the path also resolves
                // outside Windows.
                string fileName = string.Format("{0}\\SavedGames\\Xenominer\\Xenominer\\AllPlayers\\Options.xm",
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal)).Replace('\\', System.IO.Path.DirectorySeparatorChar);

                string upgradeString = string.Empty;
                if (File.Exists(fileName))
                {
                    using (FileStream fileStream = File.OpenRead(fileName))
                    {
                        byte[] bytes = new byte[fileStream.Length];

                        fileStream.Read(bytes, 0, bytes.Length);

                        UTF7Encoding encoding = new UTF7Encoding();
                        upgradeString = encoding.GetString(bytes);
                    }
                }

                try
                {
                    if (!string.IsNullOrEmpty(upgradeString) && upgradeString.Length >= 16)
                    {
                        int sum = 0;
                        for (int i = 0; i < 16; i += 2)
                        {
                            sum += upgradeString[i];
                        }
                        // Example: if the characters at positions 0, 2, …, 14 sum to 800, then 800
                        // % 25 is 0 and the test passes; if characters 1 and 5 sum to 150, the
                        // level is 150 % 7 = 3.
                        if ((sum % 25) == 0)
                        {
                            upgradeIndex = (upgradeString[1] + upgradeString[5]) % 7;
                        }
                    }
                }
                catch (Exception e)
                {
                    upgradeIndex = 0;
                    Logger.Log(e);
                }

                return upgradeIndex;
            }
         }
    }
}
