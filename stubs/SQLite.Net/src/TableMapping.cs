// Stand-in for SQLite.Net-PCL's table mapping (namespace SQLite.Net, internal): how a class maps to a table,
// read from the attributes of SQLite.Net.Attributes. Columns are the public instance properties with a
// public getter and setter that are not [Ignore], in reflection order (derived class first).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite.Net.Attributes;

namespace SQLite.Net
{
    internal sealed class TableMapping
    {
        /// <summary>
        /// Mappings are cached once per type for the whole process and shared by every connection,
        /// whereas SQLite.Net keeps its mappings per connection.
        /// </summary>
        static readonly Dictionary<Type, TableMapping> cache = new Dictionary<Type, TableMapping>();

        public Type MappedType { get; private set; }
        public string TableName { get; private set; }
        public Column[] Columns { get; private set; }
        public Column PK { get; private set; }

        readonly Dictionary<string, Column> byName = new Dictionary<string, Column>(StringComparer.OrdinalIgnoreCase);

        public static TableMapping Get(Type type)
        {
            lock (cache)
            {
                TableMapping mapping;
                if (!cache.TryGetValue(type, out mapping))
                {
                    mapping = new TableMapping(type);
                    cache[type] = mapping;
                }
                return mapping;
            }
        }

        /// <summary>
        /// No CreateFlags reach this mapping, so ImplicitPK, ImplicitIndex and AutoIncPK have no
        /// effect here. In SQLite.Net they can make a property named Id the primary key (and
        /// auto-increment it) and index properties whose names end in Id.
        /// </summary>
        TableMapping(Type type)
        {
            MappedType = type;

            var table = (TableAttribute)Attribute.GetCustomAttribute(type, typeof(TableAttribute), true);
            TableName = table != null && !string.IsNullOrEmpty(table.Name) ? table.Name : type.Name;

            var columns = new List<Column>();
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.GetIndexParameters().Length > 0)
                    continue;
                if (prop.GetGetMethod() == null || prop.GetSetMethod() == null)
                    continue;
                if (Attribute.IsDefined(prop, typeof(IgnoreAttribute), true))
                    continue;

                var column = new Column(prop);
                if (byName.ContainsKey(column.Name))
                    continue; // a property hidden with "new": the derived one was met first
                byName[column.Name] = column;
                columns.Add(column);
                if (column.IsPK && PK == null)
                    PK = column;
            }
            Columns = columns.ToArray();
        }

        public Column FindColumn(string name)
        {
            Column column;
            return name != null && byName.TryGetValue(name, out column) ? column : null;
        }

        public string Quoted
        {
            get { return Quote(TableName); }
        }

        public static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        internal sealed class Column
        {
            readonly PropertyInfo prop;

            public Column(PropertyInfo prop)
            {
                this.prop = prop;
                var colAttr = (ColumnAttribute)Attribute.GetCustomAttribute(prop, typeof(ColumnAttribute), true);
                Name = colAttr != null && !string.IsNullOrEmpty(colAttr.Name) ? colAttr.Name : prop.Name;
                IsPK = Attribute.IsDefined(prop, typeof(PrimaryKeyAttribute), true);
                IsAutoInc = IsPK && Attribute.IsDefined(prop, typeof(AutoIncrementAttribute), true);
                // Only whether [Indexed] is present is read here. SQLite.Net also uses the
                // attribute's name and Unique setting when it creates the index, so here every
                // index is non-unique and named table_column.
                IsIndexed = Attribute.IsDefined(prop, typeof(IndexedAttribute), true);
                var maxLength = (MaxLengthAttribute)Attribute.GetCustomAttribute(prop, typeof(MaxLengthAttribute), true);
                MaxLength = maxLength != null ? (int?)maxLength.Value : null;
            }

            public string Name { get; private set; }
            public bool IsPK { get; private set; }
            public bool IsAutoInc { get; private set; }
            public bool IsIndexed { get; private set; }
            public int? MaxLength { get; private set; }

            public Type ColumnType
            {
                get { return prop.PropertyType; }
            }

            public string Quoted
            {
                get { return Quote(Name); }
            }

            public object GetValue(object obj)
            {
                return prop.GetValue(obj, null);
            }

            public void SetValue(object obj, object value)
            {
                prop.SetValue(obj, value, null);
            }

            /// <summary>The column's declaration in create table / alter table.</summary>
            public string Declaration(bool storeDateTimeAsTicks)
            {
                string decl = Quoted + " " + ValueConverter.SqlType(ColumnType, MaxLength, storeDateTimeAsTicks);
                if (IsPK)
                {
                    decl += " primary key";
                    if (IsAutoInc)
                        decl += " autoincrement";
                    decl += " not null";
                }
                return decl;
            }
        }
    }
}
