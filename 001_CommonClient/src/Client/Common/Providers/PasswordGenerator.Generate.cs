using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Providers
{
    public static partial class PasswordGenerator
    {
        private const string NumericCharacters = "0123456789";

        /// <summary>
        /// Generates a random password of the given length from the chosen character sets
        /// </summary>
        /// <param name="length">The length of the password</param>
        /// <param name="includeUppercase">The password may contain uppercase letters</param>
        /// <param name="includeLowercase">The password may contain lowercase letters</param>
        /// <param name="includeNumbers">The password may contain digits</param>
        /// <param name="includeSpecial">The password may contain special characters</param>
        /// <param name="mustUppercase">The password contains at least one uppercase letter</param>
        /// <param name="mustLowercase">The password contains at least one lowercase letter</param>
        /// <param name="mustNumber">The password contains at least one digit</param>
        /// <param name="mustSpecial">The password contains at least one special character</param>
        /// <returns>A string that is the password generated</returns>
        public static string Generate(int length, bool includeUppercase, bool includeLowercase, bool includeNumbers, bool includeSpecial,
            bool mustUppercase, bool mustLowercase, bool mustNumber, bool mustSpecial)
        {
            var rand = new Random();
            var allowed = new List<char>();
            var password = new List<char>();
            var sets = new[]
            {
                (UpperCaseCharacters, includeUppercase, mustUppercase),
                (LowerCaseCharacters, includeLowercase, mustLowercase),
                (NumericCharacters, includeNumbers, mustNumber),
                (SpecialCharacters, includeSpecial, mustSpecial)
            };
            foreach (var (characters, include, must) in sets)
            {
                if (!include && !must)
                {
                    continue;
                }

                List<char> set = characters.Where(c => !ExcludedCharacters.Contains(c)).ToList();
                allowed.AddRange(set);
                if (must)
                {
                    password.Add(Choice(set, rand));
                }
            }

            if (allowed.Count == 0 || password.Count > length)
            {
                throw new ArgumentException("No password of length " + length + " can be made from the chosen character sets");
            }

            while (password.Count < length)
            {
                password.Add(Choice(allowed, rand));
            }

            // shuffle so that the required characters are not always first
            for (int i = password.Count - 1; i > 0; i--)
            {
                int j = NextIndex(i + 1);
                (password[i], password[j]) = (password[j], password[i]);
            }

            return new string(password.ToArray());
        }
    }
}
