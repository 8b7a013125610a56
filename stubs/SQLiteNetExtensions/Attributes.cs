// Replaces the attributes of SQLiteNetExtensions (not served): relationship, foreign key and TextBlob markers
// read by Extensions.cs. Relationship and blob properties derive from SQLite.IgnoreAttribute, so sqlite-net maps no column for them.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        protected RelationshipAttribute(string foreignKey)
        {
            ForeignKey = foreignKey;
        }

        // Name of the foreign key property (in the child for OneToMany, in this type for ManyToOne); null => found by [ForeignKey(type)].
        public string ForeignKey { get; }

        public CascadeOperation CascadeOperations { get; set; }
    }

    public class OneToManyAttribute : RelationshipAttribute
    {
        public OneToManyAttribute(string foreignKey = null) : base(foreignKey) { }
    }

    public class ManyToOneAttribute : RelationshipAttribute
    {
        public ManyToOneAttribute(string foreignKey = null) : base(foreignKey) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }

    // The property is kept as JSON in the string property named TextProperty.
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : IgnoreAttribute
    {
        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; }
    }
}
