/*
 * Checks how FNEntity and the types around it map JSON to properties and back. Keys match without
 * regard to case, through JsonKey aliases or through a key attribute chosen per instance or per
 * call. A key with no property is kept as a dynamic value, which the indexer, get and toJson also
 * reach. Writing puts property keys first and dynamic keys after, drops nulls unless
 * toJsonWithNull is used, and follows the out and ignore attributes. The enum, attributes and
 * entity classes at the top serve only as fixtures.
 */
using System.Collections.Generic;
using System.Globalization;
using CYRARIX;
using Xunit;

namespace CYRARIX.Tests
{
    public enum Rank { Low, High }

    public class SdkKeyAttribute : BaseKeyAttribute
    {
        public SdkKeyAttribute(string key) : base(key) { }
    }

    public class AltKeyAttribute : BaseKeyAttribute
    {
        public AltKeyAttribute(string key) : base(key) { }
    }

    public class Pet : FNEntity
    {
        public string Kind { get; set; }
    }

    public class User : FNEntity
    {
        [JsonKey("uid|userId")]
        public long Id { get; set; }
        public string Name { get; set; }
        public bool Vip { get; set; }
        public Rank Rank { get; set; }
        public Pet Pet { get; set; }
        public List<string> Tags { get; set; }
        public List<Pet> Pets { get; set; }

        public User() { }
        public User(string jsonStr) : base(jsonStr) { }
    }

    public class Keyed : FNEntity
    {
        [JsonKey("a|alias")]
        [SdkKey("k|k2")]
        [AltKey("m")]
        public string A { get; set; }
        [JsonKey("b")]
        [JsonKeyOut("b_out")]
        public string B { get; set; }
        [JsonKeyOutIgnore]
        public string Hidden { get; set; }
    }

    public class Account : FNEntity
    {
        [JsonKeyIgnore]
        public string Secret { get; set; }
        [JsonKeyOut("age_out")]
        public int Age { get; set; }
        [JsonKeyInIgnore]
        public string Token { get; set; }
    }

    public class Flags : FNEntity
    {
        public bool A { get; set; }
        public bool B { get; set; }
        public bool C { get; set; }
        public Rank R { get; set; }
        public Rank S { get; set; }
    }

    public class EntityTests
    {
        [Fact]
        public void FromJson_FillsPropertiesAndKeepsUnknownKeys()
        {
            // "userId" is Id's second alias and "NAME" differs only in case; the text "1" fills
            // the bool and "high" fills the enum. Nested objects and arrays fill Pet, Tags and
            // Pets, and "extra", which has no property, is kept.
            User u = new User("{\"userId\":5,\"NAME\":\"ann\",\"vip\":\"1\",\"rank\":\"high\",\"pet\":{\"kind\":\"cat\"},"
                + "\"tags\":[\"a\",\"b\"],\"pets\":[{\"kind\":\"dog\"}],\"extra\":\"x\"}");
            Assert.Equal(5, u.Id);
            Assert.Equal("ann", u.Name);
            Assert.True(u.Vip);
            Assert.Equal(Rank.High, u.Rank);
            Assert.Equal("cat", u.Pet.Kind);
            Assert.Equal(new[] { "a", "b" }, u.Tags);
            Assert.Equal("dog", u.Pets[0].Kind);
            Assert.Equal("x", u["extra"]);
            Assert.Equal(new[] { 1, 2 }, FNEntity.parseList<int>("[1,2]"));
            Assert.Equal("cat", FNEntity.parseList<Pet>("[{\"kind\":\"cat\"}]")[0].Kind);
            // "[1," is malformed and "{}" is not an array, so both give an empty list rather than
            // an exception; "[null]" gives a Pet with no Kind rather than a null item.
            Assert.Empty(FNEntity.parseList<int>("[1,"));
            Assert.Empty(FNEntity.parseList<int>("{}"));
            Assert.Null(FNEntity.parseList<Pet>("[null]")[0].Kind);
            Assert.Equal("cat", FNEntity.parseValue<Pet>("{\"kind\":\"cat\"}", null).Kind);
        }

        [Fact]
        public void ToJson_WritesKeysByAttributeThenDynamicKeys()
        {
            Keyed k = new Keyed { A = "1", B = "2", Hidden = "h" };
            k.put("d", "4");
            // A is written under "a", the first of its JsonKey names, and B under its JsonKeyOut
            // name; Hidden is not written at all, and the dynamic "d" comes after the properties.
            Assert.Equal("{\"a\":\"1\",\"b_out\":\"2\",\"d\":\"4\"}", k.toJson());
            // With SdkKey chosen for this call, A becomes "k"; B has no SdkKey and keeps "b_out".
            Assert.Equal("{\"k\":\"1\",\"b_out\":\"2\",\"d\":\"4\"}", k.toJson<SdkKeyAttribute>());
            // From here on the plain toJson also writes with SdkKey names.
            k.setCustomAttributeJsonKeyOut<SdkKeyAttribute>();
            Assert.Equal("{\"k\":\"1\",\"b_out\":\"2\",\"d\":\"4\"}", k.toJson());

            FNParam p = new FNParam("{\"a\":\"x\\\"y\\u00e9\",\"n\":[1,2],\"o\":{\"k\":true}}");
            Assert.Equal("{\"a\":\"x\\\"y\u00e9\",\"n\":[1,2],\"o\":{\"k\":\"true\"}}", p.toJson());

            // JSON numbers keep a '.' decimal point under a culture that writes a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // This clone of the invariant culture changes only the decimal separator, so any comma
            // in the output could come only from that separator.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            try
            {
                FNEntity e = new FNEntity();
                e.putObj("f", 1.5);
                e.putObj("list", new List<double> { 2.5 });
                Assert.Equal("{\"f\":1.5,\"list\":[2.5]}", e.toJson());
                Assert.Equal("[2.5]", e["list"]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void KeyPriority_ReadingAndWriting()
        {
            Keyed k = new Keyed();
            // "alias" is A's second JsonKey name, and "B" matches b only once case is ignored.
            // "k2" is an SdkKey name, which reading does not use by default, so it stays a dynamic
            // value.
            k.fromJson("{\"alias\":\"1\",\"B\":\"2\",\"k2\":\"3\"}");
            Assert.Equal("1", k.A);
            Assert.Equal("2", k.B);
            Assert.Equal("3", k["k2"]);

            Keyed byIn = new Keyed();
            byIn.setCustomAttributeJsonKeyIn<SdkKeyAttribute>();
            byIn.fromJson("{\"k2\":\"3\"}");
            Assert.Equal("3", byIn.A);

            Keyed outKeys = new Keyed { A = "1" };
            // setCustomAttributeJsonKey switches writing to AltKey names. A later
            // setCustomAttributeJsonKeyOut takes precedence for writing, and the type argument of
            // toJson<T> takes precedence over both.
            outKeys.setCustomAttributeJsonKey<AltKeyAttribute>();
            Assert.Equal("{\"m\":\"1\"}", outKeys.toJson());
            outKeys.setCustomAttributeJsonKeyOut<SdkKeyAttribute>();
            Assert.Equal("{\"k\":\"1\"}", outKeys.toJson());
            Assert.Equal("{\"m\":\"1\"}", outKeys.toJson<AltKeyAttribute>());
        }

        [Fact]
        public void IgnoredProperties_TakeNoValueAndLaterKeysStillMap()
        {
            Account a = new Account();
            // Age is read from "age" even though it is written as "age_out". "secret" and "token"
            // fill nothing and are not kept as dynamic values either, while "other" is kept.
            a.fromJson("{\"age\":30,\"secret\":\"x\",\"token\":\"t\",\"other\":\"o\"}");
            Assert.Equal(30, a.Age);
            Assert.Null(a.Secret);
            Assert.Null(a.Token);
            Assert.Equal("{\"age_out\":30,\"other\":\"o\"}", a.toJson());
            a.Token = "t";
            // Token, which is ignored only on reading, is written once it is set, under its
            // property name and ahead of the dynamic key.
            Assert.Equal("{\"age_out\":30,\"Token\":\"t\",\"other\":\"o\"}", a.toJson());
        }

        [Fact]
        public void BoolAndEnum_ReadFromNumbersBoolsAndUnknownText()
        {
            Flags f = new Flags();
            // The number 1 reads as true and "no" as false. For the enum, 1 gives High by value,
            // and unknown text gives the default Low instead of throwing.
            f.fromJson("{\"a\":1,\"b\":true,\"c\":\"no\",\"r\":1,\"s\":\"nope\"}");
            Assert.True(f.A);
            Assert.True(f.B);
            Assert.False(f.C);
            Assert.Equal(Rank.High, f.R);
            Assert.Equal(Rank.Low, f.S);
        }

        [Fact]
        public void Nulls_DroppedByToJsonAndWrittenByToJsonWithNull()
        {
            User u = new User();
            u.put("n", null);
            // toJson drops the null Name, Pet, Tags, Pets and the dynamic "n" but keeps value-type
            // defaults, with the enum written as its number; toJsonWithNull writes the nulls too.
            Assert.Equal("{\"uid\":0,\"Vip\":false,\"Rank\":0}", u.toJson());
            Assert.Equal("{\"uid\":0,\"Name\":null,\"Vip\":false,\"Rank\":0,\"Pet\":null,\"Tags\":null,\"Pets\":null,\"n\":null}",
                u.toJsonWithNull());
        }

        [Fact]
        public void Values_PutGetAndCopy()
        {
            FNEntity e = new FNEntity();
            e.put("a", "1");
            e["b"] = "2";
            List<int> list = new List<int> { 1, 2 };
            e.putObj("list", list);
            // get finds "a" from "A" by ignoring case; get<int> converts the text "2" and gives
            // the default 9 for a missing key. getObj returns the same list instance, while the
            // indexer gives the list's JSON.
            Assert.Equal("1", e.get("A"));
            Assert.Equal(2, e.get<int>("b", 0));
            Assert.Equal(9, e.get<int>("missing", 9));
            Assert.Same(list, e.getObj("list"));
            Assert.Equal("[1,2]", e["list"]);
            Assert.Equal("cat", new Pet { Kind = "cat" }.get("kind"));

            // The copy constructor and from carry dynamic values over, the list included.
            FNEntity copy = new FNEntity(e);
            Assert.Equal("{\"a\":\"1\",\"b\":\"2\",\"list\":[1,2]}", copy.toJson());
            Assert.Equal("[1,2]", new FNEntity().from(e)["list"]);
            e.putObj("item", "x");
            Assert.Equal("x", e.get("Item"));
        }

        [Fact]
        public void PutObj_ALaterValueReplacesTheEarlier()
        {
            FNEntity e = new FNEntity();
            e.from(new FNEntity("{\"items\":[1]}"));
            // "Items" is the same key as "items" once case is ignored, so the later value replaces
            // the earlier one.
            e.from(new FNEntity("{\"Items\":[2,3]}"));
            Assert.Equal("[2,3]", e["items"]);
        }

        [Fact]
        public void UrlQuery_EncodesPairsAndFillsUrl()
        {
            Pet p = new Pet { Kind = "a b&c" };
            p.put("q", "x/y");
            // Values are form-encoded: a space becomes "+", "&" becomes "%26" and "/" becomes
            // "%2F".
            Assert.Equal("Kind=a+b%26c&q=x%2Fy", p.ToUrlQuery());
            Assert.Equal("http://h/p?Kind=a+b%26c&q=x%2Fy", p.FillUrl("http://h/p"));
            // A URL that already has a query gets the pairs after "&" instead of "?".
            Assert.Equal("http://h/p?v=1&Kind=a+b%26c&q=x%2Fy", p.FillUrl("http://h/p?v=1"));
        }

        [Fact]
        public void UrlQuery_UsesTheFirstAliasAndANullUrlCountsAsEmpty()
        {
            // Id goes under its first alias "uid", the bool as "False" and the enum by name,
            // unlike toJson's 0; Name and the other null properties are left out.
            Assert.Equal("?uid=5&Vip=False&Rank=Low", new User { Id = 5 }.FillUrl(null));
        }

        [Fact]
        public void PlainResults_AndStringConversions()
        {
            // Text that is not JSON, or that is malformed like "{", is kept whole as a plain
            // result, and converting the param to a string wraps that text under "_result_".
            FNParam plain = new FNParam("not json");
            Assert.Equal("not json", plain.getReslut());
            Assert.Equal("{", new FNParam("{").getReslut());
            Assert.Equal("{\"_result_\":\"not json\"}", (string)plain);

            FNParam param = "{\"a\":\"1\"}";
            Assert.Equal("1", param["a"]);
            FNEntity entity = "{\"a\":\"1\"}";
            Assert.Equal("{\"a\":\"1\"}", (string)entity);
            Assert.Null((string)(FNParam)null);

            // FNResult fills code and msg from their keys and data as a nested param, and writes
            // them back in that order.
            FNResult result = "{\"code\":-2,\"msg\":\"no\",\"data\":{\"x\":\"1\"}}";
            Assert.Equal(-2, result.code);
            Assert.Equal("no", result.msg);
            Assert.Equal("1", result.data["x"]);
            Assert.Equal("{\"code\":-2,\"msg\":\"no\",\"data\":{\"x\":\"1\"}}", (string)result);
        }

        [Fact]
        public void FNCode_NamesCodesAndFallsBackToTheNumber()
        {
            Assert.True(FNCode.isSucc(FNCode.SUCC));
            Assert.True(FNCode.isFail(FNCode.FAIL));
            Assert.True(FNCode.isCancel(FNCode.CANCEL));
            Assert.False(FNCode.isSucc(FNCode.FAIL));
            Assert.Equal("succ", FNCode.getTag(1));
            Assert.Equal("fail", FNCode.getTag(-1));
            Assert.Equal("cancel", FNCode.getTag(-2));
            Assert.Equal("-5", FNCode.getTag(-5));
        }
    }
}
