/*
 * Classifies a string's characters in one pass at construction, setting flags for CJK ideographs,
 * ASCII upper and lower letters, spaces or tabs, and digits. The All and Is properties are derived
 * from these flags. Words splits the text lazily and caches the result.
 */
using System;
using System.Collections.Generic;

namespace Quicker.Utilities.Pinyin
{
    public class StringCharInfo
    {
        private readonly string _text;

        private IList<string> _words;
        public bool HasCn { get; private set; }

        public bool HasUpperLetter { get; private set; }

        public bool HasLowerLetter { get; private set; }

        public bool HasSpace { get; private set; }

        public bool HasNumber { get; private set; }

        /// <summary>
        /// Digits, spaces and other characters are ignored, so "中文 12" is AllCn. AllEn holds for
        /// any text without CJK, including empty text.
        /// </summary>
        public bool AllCn => this.HasCn && !HasUpperLetter && !HasLowerLetter;

        public bool AllEn => !HasCn;

        public bool IsMixed => HasCn && (HasUpperLetter || HasLowerLetter);

        public IList<string> Words
        {
            get
            {
                if(_words == null)
                {
                    // Splits only on ' ', so a tab sets HasSpace but separates nothing: "a\tb"
                    // stays one word.
                    _words = HasSpace ? _text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new [] {_text};
                }
                return _words;
            }
        }

        public bool HasMultiWords()
        {
            return HasSpace && Words.Count > 1;
        }
        public StringCharInfo(string text)
        {
            _text = text;
            HasCn = false;
            HasUpperLetter = false;
            HasLowerLetter = false;
            HasSpace = false;
            HasNumber = false;

            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];

                // Characters outside these ranges, such as punctuation or accented letters, set no
                // flag.
                if (c >= 0x3400 && c <= 0x9fa5)
                {
                    HasCn = true;
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    HasUpperLetter = true;
                }
                else if (c >= 'a' && c <= 'z')
                {
                    HasLowerLetter = true;
                }
                else if (c == ' ' || c == '\t')
                {
                    HasSpace = true;
                }
                else if(c >= '0' && c <= '9')
                {
                    HasNumber = true;
                }
            }
        }

        public static StringCharInfo GetInfo(string text)
        {
            return new StringCharInfo(text);
        }
    }
}
