using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Common.Models;

namespace Common.Providers
{
    public static partial class PasswordGenerator
    {
        /// <summary>
        /// An overloaded function if we want to send in a bunch of dictonaries instead of a bunch of bools
        /// </summary>
        /// <param name="length"> The length which can be overwritten</param>
        /// <param name="dictionary"> A dictionary that has the following values: includeUppercase(bool), includeLowerCase(bool), includeNumbers(bool), includeSpecial(bool) </param>
        /// <param name="dictionaryIncludeCount">
        /// A dictionary that has the following values: includeUppercase(bool), includeLowerCase(bool), includeNumbers(bool), includeSpecial(bool)
        /// </param>
        /// <returns>A string that is the password generated</returns>
        public static string Generate(int length, Dictionary<PasswordElement, bool> dictionary, Dictionary<PasswordElement, bool> dictionaryIncludeCount)
        {
            if (dictionary == null || dictionaryIncludeCount == null)
            {
                return Generate(length, false, true, true, false, false, false, false, false);
            }

            return Generate(length, dictionary[PasswordElement.Uppercase], dictionary[PasswordElement.Lowercase],
                dictionary[PasswordElement.NumericChar], dictionary[PasswordElement.SpecialChar],
                dictionaryIncludeCount[PasswordElement.Uppercase], dictionaryIncludeCount[PasswordElement.Lowercase], dictionaryIncludeCount[PasswordElement.NumericChar],
                dictionaryIncludeCount[PasswordElement.SpecialChar]);
        }

        /// <summary>
        /// A helper function that picks a random character from a give list
        /// </summary>
        /// <param name="list"></param>
        /// <param name="rand"></param>
        /// <returns></returns>
        private static char Choice(List<char> list, Random rand)
        {
            var index = NextIndex(list.Count);
            return list.ElementAt(index);
        }

        private static int NextIndex(int count)
        {
            if (count <= 0)
            {
                return 0;
            }

            const ulong range = 1UL << 32;
            var limit = range - (range % (ulong)count);
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                uint value;
                do
                {
                    rng.GetBytes(bytes);
                    value = BitConverter.ToUInt32(bytes, 0);
                } while (value >= limit);

                return (int)(value % (uint)count);
            }
        }

        private static readonly string UpperCaseCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static readonly string LowerCaseCharacters = "abcdefghijklmnopqrstuvwxyz";
        private static readonly string SpecialCharacters = "!@#$%^&*()-_=+[]{}<>?";
        internal static readonly string ExcludedCharacters = "";
    }
}
