// Replaces SQLiteNetExtensions and SQLiteNetExtensionsAsync (not served): the *WithChildren reads and writes over sqlite-net,
// in the forms Core/Repositories call. [OneToMany] children are found and linked through their foreign keys,
// [TextBlob] properties are kept as Newtonsoft JSON in their text column, deletes cascade when asked. Values go as parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class RelationExtensions
    {
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
            => Relations.Insert(conn, element, false, recursive, Relations.NewSet());

        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
            => Relations.Insert(conn, element, true, recursive, Relations.NewSet());

        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            var done = Relations.NewSet();
            foreach (var e in elements)
                Relations.Insert(conn, e, false, recursive, done);
        }

        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
            => Relations.Update(conn, element);

        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
            => Relations.Delete(conn, element, recursive, Relations.NewSet());

        public static void DeleteAll(this SQLiteConnection conn, IEnumerable elements, bool recursive)
        {
            var done = Relations.NewSet();
            foreach (var e in elements)
                Relations.Delete(conn, e, recursive, done);
        }

        public static T FindWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var e = conn.Find<T>(pk);
            if (e != null)
                Relations.Read(conn, e, recursive);
            return e;
        }

        internal static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
            => Relations.Read(conn, element, recursive);
    }

    static class Relations
    {
        public static HashSet<object> NewSet() => new HashSet<object>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Only [OneToMany] relations are handled. Properties marked for one-to-one, many-to-one or
        /// many-to-many relations are neither read nor written here, unlike SQLiteNetExtensions.
        /// </summary>
        static IEnumerable<(PropertyInfo P, OneToManyAttribute A)> Rels(Type t)
            => t.GetProperties().Select(p => (p, p.GetCustomAttribute<OneToManyAttribute>())).Where(r => r.Item2 != null);

        static bool Has(OneToManyAttribute a, CascadeOperation op) => (a.CascadeOperations & op) == op;

        static object Pk(SQLiteConnection c, object e) => c.GetMapping(e.GetType()).PK.GetValue(e);

        static Type ItemType(PropertyInfo p) => p.PropertyType.GetGenericArguments()[0];

        // The child type's foreign key property to the owner type.
        static PropertyInfo Fk(Type owner, PropertyInfo p)
            => ItemType(p).GetProperties().First(f => f.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType.IsAssignableFrom(owner) == true);

        static void SetKey(PropertyInfo fk, object e, object v) => fk.SetValue(e, Convert.ChangeType(v, fk.PropertyType));

        static IEnumerable<object> Items(object list) => (list as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

        static void Blobs(object e, bool write)
        {
            foreach (var p in e.GetType().GetProperties())
            {
                var b = p.GetCustomAttribute<TextBlobAttribute>();
                if (b == null)
                    continue;
                var text = e.GetType().GetProperty(b.TextProperty);
                if (write)
                {
                    var v = p.GetValue(e);
                    text.SetValue(e, v == null ? null : JsonConvert.SerializeObject(v));
                }
                else if (text.GetValue(e) is string s && s.Length > 0)
                    p.SetValue(e, JsonConvert.DeserializeObject(s, p.PropertyType));
            }
        }

        // Loads the children of each one-to-many; with recursive, their own children too where the relation cascades reads.
        public static void Read(SQLiteConnection c, object e, bool recursive, bool relations = true)
        {
            Blobs(e, false);
            if (!relations)
                return;
            var t = e.GetType();
            foreach (var (p, a) in Rels(t))
            {
                var m = c.GetMapping(ItemType(p));
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(m.MappedType));
                foreach (var k in c.Query(m, $"SELECT * FROM \"{m.TableName}\" WHERE \"{m.FindColumnWithPropertyName(Fk(t, p).Name).Name}\" = ?", Pk(c, e)))
                {
                    Read(c, k, recursive, recursive && Has(a, CascadeOperation.CascadeRead));
                    list.Add(k);
                }
                p.SetValue(e, list);
            }
        }

        // Points the stored children listed in each OneToMany at e, and unlinks stored children no longer listed.
        static void Links(SQLiteConnection c, object e)
        {
            var t = e.GetType();
            var pk = Pk(c, e);
            foreach (var (p, a) in Rels(t))
            {
                if (p.GetValue(e) is not IEnumerable kids)
                    continue;
                // The foreign key is always the child property whose [ForeignKey] type the owner
                // type is assignable to. A foreign key named on [OneToMany] is not read, unlike
                // SQLiteNetExtensions, and a child type with no such key makes First throw.
                var fk = Fk(t, p);
                var m = c.GetMapping(ItemType(p));
                var col = m.FindColumnWithPropertyName(fk.Name).Name;
                var ids = new List<object>();
                foreach (var k in kids)
                {
                    SetKey(fk, k, pk);
                    ids.Add(m.PK.GetValue(k));
                    c.Execute($"UPDATE \"{m.TableName}\" SET \"{col}\" = ? WHERE \"{m.PK.Name}\" = ?", fk.GetValue(k), ids[ids.Count - 1]);
                }
                var none = fk.PropertyType.IsValueType ? Activator.CreateInstance(fk.PropertyType) : null;
                c.Execute($"UPDATE \"{m.TableName}\" SET \"{col}\" = ? WHERE \"{col}\" = ? AND \"{m.PK.Name}\" NOT IN ({string.Join(",", ids.Select(_ => "?"))})",
                    new[] { none, pk }.Concat(ids).ToArray());
            }
        }

        public static void Insert(SQLiteConnection c, object e, bool replace, bool recursive, HashSet<object> done)
        {
            if (e == null || !done.Add(e))
                return;
            var t = e.GetType();
            Blobs(e, true);
            if (replace)
                c.InsertOrReplace(e);
            else
                c.Insert(e);
            foreach (var (p, a) in Rels(t).Where(r => recursive && Has(r.A, CascadeOperation.CascadeInsert)))
            {
                var fk = Fk(t, p);
                foreach (var k in Items(p.GetValue(e)))
                {
                    SetKey(fk, k, Pk(c, e));
                    Insert(c, k, replace, true, done);
                }
            }
            Links(c, e);
        }

        public static void Update(SQLiteConnection c, object e)
        {
            Blobs(e, true);
            c.Update(e);
            Links(c, e);
        }

        public static void Delete(SQLiteConnection c, object e, bool recursive, HashSet<object> done)
        {
            if (e == null || !done.Add(e))
                return;
            if (recursive)
                foreach (var (p, a) in Rels(e.GetType()).Where(r => Has(r.A, CascadeOperation.CascadeDelete)))
                    foreach (var k in Items(p.GetValue(e)))
                        Delete(c, k, true, done);
            c.Delete(e);
        }
    }
}

namespace SQLiteNetExtensionsAsync.Extensions
{
    using SQLiteNetExtensions.Extensions;

    public static class AsyncRelationExtensions
    {
        static Task<T> Run<T>(SQLiteAsyncConnection conn, Func<SQLiteConnection, T> read, CancellationToken ct)
            => Task.Run(() =>
            {
                ct.ThrowIfCancellationRequested();
                var c = conn.GetConnection();
                using (c.Lock())
                    return read(c);
            }, ct);

        public static Task GetChildrenAsync<T>(this SQLiteAsyncConnection conn, T element, bool recursive = false, CancellationToken cancellationToken = default)
            => Run(conn, c => { c.GetChildren(element, recursive); return element; }, cancellationToken);

        public static Task<T> FindWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false, CancellationToken cancellationToken = default) where T : new()
            => Run(conn, c => c.FindWithChildren<T>(pk, recursive), cancellationToken);
    }
}
