// Stand-in for TinyCsvParser (not served here): reads CSV records (quoted fields, doubled quotes, header skip, blank lines skipped) and maps each one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TinyCsvParser.Mapping;

namespace TinyCsvParser
{
    public class CsvParser<TEntity> where TEntity : class, new()
    {
        private readonly CsvParserOptions _options;
        private readonly CsvMapping<TEntity> _mapping;

        public CsvParser(CsvParserOptions options, CsvMapping<TEntity> mapping)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            _mapping = mapping ?? throw new ArgumentNullException(nameof(mapping));
        }

        /// <summary>
        /// Records come back lazily, one after another and in input order; TinyCsvParser's own
        /// ReadFromFile and ReadFromStream return a ParallelQuery and map the records in parallel.
        /// </summary>
        public IEnumerable<CsvMappingResult<TEntity>> ReadFromFile(string fileName, Encoding encoding)
        {
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            return Read(() => new StreamReader(fileName, encoding ?? Encoding.UTF8, true));
        }

        public IEnumerable<CsvMappingResult<TEntity>> ReadFromStream(Stream stream, Encoding encoding)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            // The caller owns the stream, so it is left open.
            return Read(() => new StreamReader(stream, encoding ?? Encoding.UTF8, true, 4096, leaveOpen: true));
        }

        private IEnumerable<CsvMappingResult<TEntity>> Read(Func<TextReader> open)
        {
            using (var reader = open())
            {
                var headerPending = _options.SkipHeader;
                List<string> record;
                while ((record = ReadRecord(reader, _options.FieldsSeparator)) != null)
                {
                    if (record.Count == 1 && record[0] == null) continue; // blank line
                    if (headerPending)
                    {
                        headerPending = false;
                        continue;
                    }
                    yield return _mapping.Map(record);
                }
            }
        }

        // Reads one record; null at the end of the input. A blank (or whitespace-only) line gives one null field.
        private static List<string> ReadRecord(TextReader reader, char separator)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            var inQuotes = false;
            var fieldQuoted = false;
            var any = false;

            while (true)
            {
                var next = reader.Read();
                if (next == -1)
                {
                    if (!any) return null;
                    break;
                }
                any = true;
                var c = (char)next;

                // Inside quotes a line break is kept in the field, so one record can span several
                // lines; TinyCsvParser reads its input line by line, so its records never do.
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        if (reader.Peek() == '"')
                        {
                            reader.Read();
                            field.Append('"');
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                    continue;
                }

                if (c == separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    fieldQuoted = false;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && reader.Peek() == '\n') reader.Read();
                    break;
                }
                else if (c == '"' && field.Length == 0 && !fieldQuoted)
                {
                    inQuotes = true;
                    fieldQuoted = true;
                }
                else
                {
                    field.Append(c);
                }
            }

            if (fields.Count == 0 && !fieldQuoted && string.IsNullOrWhiteSpace(field.ToString()))
                return new List<string> { null };
            fields.Add(field.ToString());
            return fields;
        }
    }
}
