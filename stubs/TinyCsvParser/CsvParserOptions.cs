// Stand-in for TinyCsvParser (not served here): parser options, whether the first record is a header and the field separator.
namespace TinyCsvParser
{
    public class CsvParserOptions
    {
        public CsvParserOptions(bool skipHeader, char fieldsSeparator)
        {
            SkipHeader = skipHeader;
            FieldsSeparator = fieldsSeparator;
        }

        internal bool SkipHeader { get; }
        internal char FieldsSeparator { get; }
    }
}
