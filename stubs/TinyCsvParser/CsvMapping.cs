// Stand-in for TinyCsvParser (not served here): maps CSV columns by index onto an entity's string properties.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace TinyCsvParser.Mapping
{
    public abstract class CsvMapping<TEntity> where TEntity : class, new()
    {
        private readonly List<KeyValuePair<int, Action<TEntity, string>>> _columns =
            new List<KeyValuePair<int, Action<TEntity, string>>>();

        protected CsvMapping()
        {
        }

        protected void MapProperty(int columnIndex, Expression<Func<TEntity, string>> property)
        {
            if (columnIndex < 0) throw new ArgumentOutOfRangeException(nameof(columnIndex));
            if (!(property?.Body is MemberExpression member) || !(member.Member is PropertyInfo info) || !info.CanWrite)
                throw new ArgumentException("The expression must name a writable property.", nameof(property));
            foreach (var column in _columns)
                if (column.Key == columnIndex)
                    throw new InvalidOperationException("Column " + columnIndex + " is already mapped.");
            _columns.Add(new KeyValuePair<int, Action<TEntity, string>>(columnIndex, (e, v) => info.SetValue(e, v)));
        }

        // Builds the entity from one record's fields; a record missing a mapped column gives no entity.
        internal CsvMappingResult<TEntity> Map(IReadOnlyList<string> fields)
        {
            var entity = new TEntity();
            foreach (var column in _columns)
            {
                // A missing column yields a null entity and no error, unlike TinyCsvParser, whose
                // result then carries an error and is not valid.
                if (column.Key >= fields.Count) return new CsvMappingResult<TEntity>(null);
                column.Value(entity, fields[column.Key]);
            }
            return new CsvMappingResult<TEntity>(entity);
        }
    }

    public class CsvMappingResult<TEntity>
    {
        internal CsvMappingResult(TEntity result)
        {
            Result = result;
        }

        public TEntity Result { get; }
    }
}
