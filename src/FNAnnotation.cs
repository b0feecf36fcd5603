/*
 * Defines marker attributes for mapping members to JSON keys. Three keyed attributes (general, In
 * and Out) carry a key string through BaseKeyAttribute, and three matching ignore markers carry no
 * data. FNEntity's generic setters accept any BaseKeyAttribute subtype as the attribute type to
 * use.
 */
using System;

namespace CYRARIX
{
    public abstract class BaseKeyAttribute : Attribute
    {
        public String Key { get; set; }

        public BaseKeyAttribute(String key)
        {
            Key = key;
        }
    }

    /// <summary>
    /// Carries no data, so its subclasses mark a member by their presence alone. No AttributeUsage
    /// is declared here, so the attribute defaults apply.
    /// </summary>
    public abstract class BaseKeyIgnoreAttribute : Attribute
    {
        protected BaseKeyIgnoreAttribute() { }
    }

    public class JsonKeyAttribute : BaseKeyAttribute
    {
        public JsonKeyAttribute(String key) : base(key)
        {
        }
    }

    public class JsonKeyIgnoreAttribute : BaseKeyIgnoreAttribute
    {
        public JsonKeyIgnoreAttribute() : base()
        {
        }
    }

    public class JsonKeyInAttribute : BaseKeyAttribute
    {
        public JsonKeyInAttribute(String key) : base(key)
        {
        }
    }

    public class JsonKeyInIgnoreAttribute : BaseKeyIgnoreAttribute
    {
        public JsonKeyInIgnoreAttribute() : base()
        {
        }
    }

    public class JsonKeyOutAttribute : BaseKeyAttribute
    {
        public JsonKeyOutAttribute(String key) : base(key)
        {
        }
    }

    public class JsonKeyOutIgnoreAttribute : BaseKeyIgnoreAttribute
    {
        public JsonKeyOutIgnoreAttribute() : base()
        {
        }
    }
}
