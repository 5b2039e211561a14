using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

/// <summary>
/// Field number of a message property. The property's type gives the wire type: int, uint, long,
/// ulong, bool and enums are varints, float and double fixed, string and ByteString and messages
/// length-delimited; an IList&lt;T&gt; property (named ...List) is a repeated field of T.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PBField : Attribute
{
	public readonly int Number;

	public PBField(int number)
	{
		Number = number;
	}
}

/// <summary>One field of a message type, read from its [PBField] property.</summary>
public abstract class PBFieldInfo
{
	public int Number;
	public string Name;
	public Type Type;
	public bool Repeated;
	public bool IsMessage;
	public WireFormat.WireType WireType;
	private object defaultValue;

	/// <summary>An unset field reads as 0, "", empty bytes or the type's empty message.</summary>
	public object Default
	{
		get
		{
			if (defaultValue == null)
				defaultValue = Type == typeof(string) ? "" : Type == typeof(ByteString) ? ByteString.Empty : Activator.CreateInstance(Type);
			return defaultValue;
		}
	}

	public abstract IList NewList();
	public abstract void Freeze(object list);

	/// <summary>A value given by name (as the stand-in server builds its messages) in the field's own type.</summary>
	public object Coerce(object v)
	{
		if (Type.IsEnum && !(v is Enum))
			return Enum.ToObject(Type, v);
		return Type.IsPrimitive && v is IConvertible ? Convert.ChangeType(v, Type) : v;
	}

	public void Write(CodedOutputStream o, object v)
	{
		if (v is int) o.WriteInt32NoTag((int)v);
		else if (v is uint) o.WriteUInt32NoTag((uint)v);
		else if (v is long) o.WriteInt64NoTag((long)v);
		else if (v is ulong) o.WriteUInt64NoTag((ulong)v);
		else if (v is bool) o.WriteBoolNoTag((bool)v);
		else if (v is float) o.WriteFloatNoTag((float)v);
		else if (v is double) o.WriteDoubleNoTag((double)v);
		else if (v is string) o.WriteStringNoTag((string)v);
		else if (v is ByteString) o.WriteBytesNoTag((ByteString)v);
		else if (v is Enum) o.WriteEnumNoTag(Convert.ToInt32(v));
		else o.WriteMessageNoTag((IMessageLite)v);
	}

	/// <summary>Reads one value; a message is merged into <paramref name="old"/> when there is one.</summary>
	public object Read(CodedInputStream s, object old)
	{
		if (Type == typeof(int)) return s.ReadInt32();
		if (Type == typeof(uint)) return s.ReadUInt32();
		if (Type == typeof(long)) return s.ReadInt64();
		if (Type == typeof(ulong)) return s.ReadUInt64();
		if (Type == typeof(bool)) return s.ReadBool();
		if (Type == typeof(float)) return s.ReadFloat();
		if (Type == typeof(double)) return s.ReadDouble();
		if (Type == typeof(string)) return s.ReadString();
		if (Type == typeof(ByteString)) return s.ReadBytes();
		if (Type.IsEnum) return Enum.ToObject(Type, s.ReadEnum());
		IBuilderLite b = ((IMessageLite)(old ?? Default)).WeakToBuilder();
		int limit = s.PushLimit(s.ReadInt32());
		b.WeakMergeFrom(s);
		s.PopLimit(limit);
		return b.WeakBuild();
	}
}

public sealed class PBFieldInfo<T> : PBFieldInfo
{
	public override IList NewList()
	{
		return new PopsicleList<T>();
	}

	public override void Freeze(object list)
	{
		((PopsicleList<T>)list).MakeReadOnly();
	}
}

/// <summary>The fields of one message type, found once by reflection.</summary>
public sealed class PBSchema
{
	private static readonly Dictionary<Type, PBSchema> schemas = new Dictionary<Type, PBSchema>();
	public readonly List<PBFieldInfo> Fields = new List<PBFieldInfo>();
	public readonly Dictionary<int, PBFieldInfo> ByNumber = new Dictionary<int, PBFieldInfo>();
	/// <summary>By property name (Carid, ItemInfoList) and by field name (Carid, ItemInfo).</summary>
	public readonly Dictionary<string, PBFieldInfo> ByName = new Dictionary<string, PBFieldInfo>();

	public static PBSchema Of(Type t)
	{
		lock (schemas) {
			PBSchema s;
			if (!schemas.TryGetValue(t, out s))
				schemas[t] = s = new PBSchema(t);
			return s;
		}
	}

	private PBSchema(Type t)
	{
		foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
			PBField a = p.GetCustomAttribute<PBField>();
			if (a == null)
				continue;
			Type pt = p.PropertyType;
			bool repeated = pt.IsGenericType && pt.GetGenericTypeDefinition() == typeof(IList<>);
			Type et = repeated ? pt.GetGenericArguments()[0] : pt;
			PBFieldInfo f = (PBFieldInfo)Activator.CreateInstance(typeof(PBFieldInfo<>).MakeGenericType(et));
			f.Number = a.Number;
			f.Type = et;
			f.Repeated = repeated;
			f.IsMessage = typeof(IMessageLite).IsAssignableFrom(et);
			f.WireType = et == typeof(double) ? WireFormat.WireType.Fixed64 : et == typeof(float) ? WireFormat.WireType.Fixed32
				: et == typeof(string) || et == typeof(ByteString) || f.IsMessage ? WireFormat.WireType.LengthDelimited : WireFormat.WireType.Varint;
			f.Name = repeated ? p.Name.Substring(0, p.Name.Length - 4) : p.Name;
			ByNumber.Add(f.Number, f);
			ByName.Add(p.Name, f);
			if (repeated)
				ByName.Add(f.Name, f);
			Fields.Add(f);
		}
		Fields.Sort((a, b) => a.Number.CompareTo(b.Number));
	}

	public PBFieldInfo Field(string name)
	{
		PBFieldInfo f;
		if (!ByName.TryGetValue(name, out f))
			throw new ArgumentException("no field " + name);
		return f;
	}
}

/// <summary>Field values of one message by field number, with the encoding, decoding and merging.</summary>
public sealed class PBValues
{
	public readonly PBSchema Schema;
	private readonly Dictionary<int, object> values = new Dictionary<int, object>();
	private byte[] encoded;

	public PBValues(Type messageType)
	{
		Schema = PBSchema.Of(messageType);
		foreach (PBFieldInfo f in Schema.Fields) {
			if (f.Repeated)
				values[f.Number] = f.NewList();
		}
	}

	public object Get(PBFieldInfo f)
	{
		object v;
		return values.TryGetValue(f.Number, out v) ? v : f.Default;
	}

	public bool Has(PBFieldInfo f)
	{
		return f.Repeated ? ((IList)values[f.Number]).Count > 0 : values.ContainsKey(f.Number);
	}

	public IList List(PBFieldInfo f)
	{
		encoded = null;
		return (IList)values[f.Number];
	}

	public void Set(PBFieldInfo f, object v)
	{
		if (v == null)
			throw new ArgumentNullException(f.Name);
		encoded = null;
		values[f.Number] = v;
	}

	public void Clear(PBFieldInfo f)
	{
		encoded = null;
		if (f.Repeated)
			List(f).Clear();
		else
			values.Remove(f.Number);
	}

	/// <summary>Built messages keep their lists read-only.</summary>
	public void Freeze()
	{
		encoded = null;
		foreach (PBFieldInfo f in Schema.Fields) {
			if (f.Repeated)
				f.Freeze(values[f.Number]);
		}
	}

	/// <summary>Set scalars overwrite, lists append, set messages merge into the ones already set.</summary>
	public void MergeFrom(PBValues o)
	{
		foreach (PBFieldInfo f in Schema.Fields) {
			object v;
			if (!o.values.TryGetValue(f.Number, out v))
				continue;
			if (f.Repeated) {
				foreach (object e in (IEnumerable)v)
					List(f).Add(e);
			} else if (f.IsMessage && values.ContainsKey(f.Number)) {
				IBuilderLite b = ((IMessageLite)values[f.Number]).WeakToBuilder();
				((IPBMessage)b).Values.MergeFrom(((IPBMessage)v).Values);
				Set(f, b.WeakBuild());
			} else {
				Set(f, v);
			}
		}
	}

	public void MergeFrom(CodedInputStream s)
	{
		uint tag;
		while ((tag = s.ReadTag()) != 0) {
			PBFieldInfo f;
			WireFormat.WireType wt = WireFormat.GetTagWireType(tag);
			if (!Schema.ByNumber.TryGetValue(WireFormat.GetTagFieldNumber(tag), out f)) {
				if (!s.SkipField(tag))
					return;
			} else if (f.Repeated && wt == WireFormat.WireType.LengthDelimited && f.WireType != wt) {
				int limit = s.PushLimit(s.ReadInt32());
				while (!s.IsAtEnd)
					List(f).Add(f.Read(s, null));
				s.PopLimit(limit);
			} else if (wt != f.WireType) {
				s.SkipField(tag);
			} else if (f.Repeated) {
				List(f).Add(f.Read(s, null));
			} else {
				object old;
				values.TryGetValue(f.Number, out old);
				Set(f, f.Read(s, old));
			}
		}
	}

	/// <summary>The wire encoding, fields in number order; kept until the next change.</summary>
	public byte[] Encode()
	{
		if (encoded != null)
			return encoded;
		MemoryStream ms = new MemoryStream();
		CodedOutputStream o = CodedOutputStream.CreateInstance(ms);
		foreach (PBFieldInfo f in Schema.Fields) {
			object v;
			if (!values.TryGetValue(f.Number, out v))
				continue;
			foreach (object e in f.Repeated ? (IEnumerable)v : new object[] { v }) {
				o.WriteTag(f.Number, f.WireType);
				f.Write(o, e);
			}
		}
		o.Flush();
		return encoded = ms.ToArray();
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder("{ ");
		foreach (PBFieldInfo f in Schema.Fields) {
			object v;
			if (!values.TryGetValue(f.Number, out v) || f.Repeated && ((IList)v).Count == 0)
				continue;
			sb.Append(f.Name).Append(": ");
			if (f.Repeated) {
				sb.Append("[ ");
				foreach (object e in (IEnumerable)v)
					sb.Append(e is string ? "\"" + e + "\"" : e).Append(' ');
				sb.Append("] ");
			} else {
				sb.Append(v is string ? "\"" + v + "\"" : v).Append(' ');
			}
		}
		return sb.Append('}').ToString();
	}
}

/// <summary>What the shared code needs of any message or builder of this protocol.</summary>
public interface IPBMessage
{
	PBValues Values { get; }
}

/// <summary>
/// Base of every message of the protocol: a typed property per field reads its value by the
/// property's name (Get), Has* and builder setters find the field by the name after the prefix.
/// </summary>
public abstract class PBMessage<TMsg, TBuilder> : GeneratedMessageLite<TMsg, TBuilder>, IPBMessage
	where TMsg : PBMessage<TMsg, TBuilder>, new()
	where TBuilder : PBBuilder<TMsg, TBuilder>, new()
{
	private static TMsg defaultInstance;
	internal readonly PBValues values = new PBValues(typeof(TMsg));

	PBValues IPBMessage.Values { get { return values; } }

	public static TMsg DefaultInstance
	{
		get { return defaultInstance ?? (defaultInstance = new TMsg()); }
	}

	public static TBuilder CreateBuilder()
	{
		return new TBuilder();
	}

	public static TBuilder CreateBuilder(TMsg prototype)
	{
		return new TBuilder().MergeFrom(prototype);
	}

	public override TBuilder ToBuilder()
	{
		return CreateBuilder((TMsg)this);
	}

	public static TMsg ParseFrom(byte[] data)
	{
		return new TBuilder().MergeFrom(data).Build();
	}

	public static TMsg ParseFrom(ByteString data)
	{
		return new TBuilder().MergeFrom(data).Build();
	}

	public static TMsg ParseFrom(Stream input)
	{
		return new TBuilder().MergeFrom(input).Build();
	}

	public static TMsg ParseFrom(CodedInputStream input)
	{
		return new TBuilder().MergeFrom(input).Build();
	}

	public override int SerializedSize
	{
		get { return values.Encode().Length; }
	}

	public override void WriteTo(CodedOutputStream output)
	{
		output.WriteRawBytes(values.Encode());
	}

	protected T Get<T>([CallerMemberName] string name = null)
	{
		return (T)values.Get(values.Schema.Field(name));
	}

	/// <summary>Called from a Has* property.</summary>
	protected bool Has([CallerMemberName] string name = null)
	{
		return values.Has(values.Schema.Field(name.Substring(3)));
	}

	public override bool Equals(object o)
	{
		TMsg m = o as TMsg;
		return m != null && ((ReadOnlySpan<byte>)values.Encode()).SequenceEqual(m.values.Encode());
	}

	public override int GetHashCode()
	{
		return ByteString.CopyFrom(values.Encode()).GetHashCode();
	}

	public override string ToString()
	{
		return values.ToString();
	}
}

/// <summary>
/// Base of every builder: holds the message being built; Set*, Add*, AddRange* and Clear* find
/// the field by the name after the prefix.
/// </summary>
public abstract class PBBuilder<TMsg, TBuilder> : GeneratedBuilderLite<TMsg, TBuilder>, IPBMessage
	where TMsg : PBMessage<TMsg, TBuilder>, new()
	where TBuilder : PBBuilder<TMsg, TBuilder>, new()
{
	private TMsg msg = new TMsg();

	PBValues IPBMessage.Values { get { return msg.values; } }

	/// <summary>The message being built, for the builder's own getters.</summary>
	protected TMsg Msg { get { return msg; } }

	private TBuilder This { get { return (TBuilder)this; } }

	private PBFieldInfo Field(string name, int prefix)
	{
		return msg.values.Schema.Field(name.Substring(prefix));
	}

	/// <summary>Returns the message; the builder goes on with a copy of it.</summary>
	public override TMsg Build()
	{
		TMsg r = msg;
		msg = new TMsg();
		msg.values.MergeFrom(r.values);
		r.values.Freeze();
		return r;
	}

	public override TBuilder MergeFrom(TMsg other)
	{
		msg.values.MergeFrom(other.values);
		return This;
	}

	public override TBuilder MergeFrom(CodedInputStream input)
	{
		msg.values.MergeFrom(input);
		return This;
	}

	/// <summary>Builds without the check for required fields (there are none).</summary>
	public TMsg BuildPartial()
	{
		return Build();
	}

	public TBuilder Clone()
	{
		return new TBuilder().MergeFrom(msg);
	}

	/// <summary>Called from a Set* method.</summary>
	protected TBuilder Set<T>(T value, [CallerMemberName] string name = null)
	{
		msg.values.Set(Field(name, 3), value);
		return This;
	}

	/// <summary>Called from a Set*(index, value) method of a repeated field.</summary>
	protected TBuilder SetAt<T>(int index, T value, [CallerMemberName] string name = null)
	{
		if (value == null)
			throw new ArgumentNullException(name);
		msg.values.List(Field(name, 3))[index] = value;
		return This;
	}

	/// <summary>Called from an Add* method.</summary>
	protected TBuilder Add<T>(T value, [CallerMemberName] string name = null)
	{
		if (value == null)
			throw new ArgumentNullException(name);
		msg.values.List(Field(name, 3)).Add(value);
		return This;
	}

	/// <summary>Called from an AddRange* method.</summary>
	protected TBuilder AddRange<T>(IEnumerable<T> values, [CallerMemberName] string name = null)
	{
		IList l = msg.values.List(Field(name, 8));
		foreach (T v in values)
			l.Add(v);
		return This;
	}

	/// <summary>Called from a Clear* method.</summary>
	protected TBuilder Clear([CallerMemberName] string name = null)
	{
		msg.values.Clear(Field(name, 5));
		return This;
	}
}
