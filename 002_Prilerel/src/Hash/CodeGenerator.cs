/*
 * Builds and checks nine-character cross-promotion codes, and packs the titles a player has
 * unlocked into a bit mask. Generate adds the FnvHash.GetHash values of the gamer tag and the
 * running title, subtracts the hash of a promoted title, and keeps the last nine characters of
 * ToString(36), with dashes inserted. CheckCode tries every listed title as the first title, with
 * the running game as the second. A code made in one title therefore verifies in the promoted
 * title, and the title it was made in is returned. Mask bits follow the order of GristmillGames,
 * so reordering that array changes the meaning of stored masks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Numerics;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel;

namespace Prilerel.Hash
{
    public class CodeGenerator
    {
        /// <summary>
        /// Index 0 maps to bit 1, index 1 to bit 2 and index 2 to bit 4.
        /// </summary>
        public static readonly string[] GristmillGames = new string[] { "Xenominer", "DownGate", "Xenominer: Swarm" };

        /// <summary>
        /// Example: the second entry sets bit 2, so a flag of 1 becomes 3. A name not in the list
        /// leaves codeFlag unchanged.
        /// </summary>
        public static int AdjustCodeFlag( string codeName, int codeFlag )
        {
            int nextFlag = 1;
            foreach( string s in GristmillGames )
            {
                if( codeName == s )
                {
                    codeFlag |= nextFlag;
                    break;
                }
                nextFlag <<= 1;
            }
            return codeFlag;
        }
        public static List<string> GetUnlockedCodes( int code )
        {
            List<string> unlockedCodes = new List<string>();

            int nextFlag = 1;
            for( int i = 0; i < GristmillGames.Length; i++ )
            {

                // Example: a code of 5 (bits 1 and 4) yields the first and third titles; bits
                // beyond the array length are ignored.
                if( (code & nextFlag) != 0 )
                    unlockedCodes.Add( GristmillGames[i] );
                nextFlag <<= 1;
            }
            return unlockedCodes;
        }

        /// <summary>
        /// Choose another game other than this one.
        /// </summary>
        /// <returns></returns>
        public static string GetPromoGame()
        {
            // If the running title is in the list it is removed, so the pick is always another
            // title; otherwise any listed title can be picked.
            string thisTitle = GameManager.Game.Title;
            var tempArr = new List<string>(GristmillGames);
            tempArr.Remove( thisTitle );
            return tempArr[ GlobalHelpers.GlobalRandom.Next( tempArr.Count ) ];
        }
        
        public static string Generate( string gamerTag, out string title )
        {
            title = GetPromoGame();
            return Generate( gamerTag, GameManager.Game.Title, title );
        }
        /// <summary>
        /// Builds a code from the hashes of the gamer tag and both titles.
        /// </summary>
        /// <param name="gamerTag"></param>
        /// <param name="title"></param>
        /// <returns>9 char code, split by dashes</returns>
        public static string Generate( string gamerTag, string title, string title2 )
        {
            BigInteger gamerHash     = FnvHash.GetHash( gamerTag, 128 );
            BigInteger titleCheckInt = FnvHash.GetHash( title    , 64  );
            BigInteger titleInt      = FnvHash.GetHash( title2   , 64  );

            // The running title's hash is added and the promoted title's hash subtracted, which
            // CheckCode reproduces from the promoted title's side.
            BigInteger rand = (gamerHash + titleCheckInt) - titleInt;
            string r = rand.ToString( 36 );
            // Substring throws if r has fewer than nine characters.
            return FormatCode( r.Substring( r.Length - 9 ) );
        }

        /// <summary>
        /// Example: a05bcdefg becomes a05-bcd-efg (the second dash goes at 7 because the first one
        /// shifted the text), then aOS-bcd-efg once 0 and 5 are replaced with O and S.
        /// </summary>
        private static string FormatCode( string result )
        {
            StringBuilder sb = new StringBuilder( 11 );
            sb.Append( result );
            sb.Insert( 3, "-" );
            sb.Insert( 7, "-" );
            sb.Replace( '0', 'O' );
            sb.Replace( '5', 'S' );
            return sb.ToString();
        }

        #region Public Decrypt
        public static string CheckCode( string gamerTag, string hash )
        {
            // Input shorter than nine characters is rejected. Input without dashes is normalised
            // through FormatCode, while input that already has dashes is compared as typed.
            if( hash != null && hash.Length > 8 )
            {
                if( hash.IndexOf( "-" ) == -1 )
                    hash = FormatCode( hash );

                string title;

                for( int i = 0; i < GristmillGames.Length; i++ )
                {
                    title = GristmillGames[i];

                    string checkResult = Generate( gamerTag, title, GameManager.Game.Title );

                    // Case is ignored, so codes entered in either case match.
                    if( checkResult.Equals( hash, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        return title;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
