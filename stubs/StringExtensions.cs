// Stand-in for GALREVAN.Framework, which no registry serves: the string extension that strips
// Vietnamese diacritics from file names.
using System.Text;

namespace GALREVAN.Framework.Common
{
    public static class StringExtensions
    {
        // Each row is a plain letter followed by every Vietnamese letter that it stands for.
        private static readonly string[] VietnameseLetters =
        {
            "aàáảãạăằắẳẵặâầấẩẫậ",
            "AÀÁẢÃẠĂẰẮẲẴẶÂẦẤẨẪẬ",
            "dđ",
            "DĐ",
            "eèéẻẽẹêềếểễệ",
            "EÈÉẺẼẸÊỀẾỂỄỆ",
            "iìíỉĩị",
            "IÌÍỈĨỊ",
            "oòóỏõọôồốổỗộơờớởỡợ",
            "OÒÓỎÕỌÔỒỐỔỖỘƠỜỚỞỠỢ",
            "uùúủũụưừứửữự",
            "UÙÚỦŨỤƯỪỨỬỮỰ",
            "yỳýỷỹỵ",
            "YỲÝỶỸỴ",
        };

        /// <summary>
        /// Replaces each Vietnamese letter with its plain letter; every other character stays.
        /// </summary>
        public static string RemoveVietnameseSign(this string text)
        {
            var result = new StringBuilder(text.Length);
            foreach (var character in text)
            {
                var letters = VietnameseLetters.FirstOrDefault(x => x.IndexOf(character, 1) > 0);
                result.Append(letters == null ? character : letters[0]);
            }

            return result.ToString();
        }
    }
}
