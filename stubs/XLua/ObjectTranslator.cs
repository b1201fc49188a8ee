// Part of the replacement of the xLua runtime on KeraLua (a real Lua 5.4), not xLua itself.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;
using KLua = KeraLua.Lua;

namespace XLua
{
    /// <summary>Finds the ObjectTranslator of a Lua state (or of one of its coroutines).</summary>
    public class ObjectTranslatorPool
    {
        private static readonly ObjectTranslatorPool instance = new ObjectTranslatorPool();
        private readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        public static ObjectTranslatorPool Instance
        {
            get { return instance; }
        }

        internal void Add(IntPtr L, ObjectTranslator translator)
        {
            lock (translators)
            {
                translators[L] = translator;
            }
        }

        internal void Remove(IntPtr L)
        {
            lock (translators)
            {
                translators.Remove(L);
            }
        }

        public ObjectTranslator Find(IntPtr L)
        {
            lock (translators)
            {
                ObjectTranslator translator;
                if (translators.TryGetValue(L, out translator))
                {
                    return translator;
                }
                if (translators.Count == 1)
                {
                    foreach (ObjectTranslator only in translators.Values)
                    {
                        return only;
                    }
                }
                KLua main = KLua.FromIntPtr(L).MainThread;
                translators.TryGetValue(main.Handle, out translator);
                return translator;
            }
        }
    }

    /// <summary>Registration helpers that the generated wraps call, with xLua's stack slots.</summary>
    public static class Utils
    {
        // After BeginObjectRegister: metatable, methods, getters, setters on top of the stack.
        public const int OBJ_META_IDX = -4;
        public const int METHOD_IDX = -3;
        public const int GETTER_IDX = -2;
        public const int SETTER_IDX = -1;
        // After BeginClassRegister: class table, its metatable, static getters, static setters.
        public const int CLS_IDX = -4;
        public const int CLS_META_IDX = -3;
        public const int CLS_GETTER_IDX = -2;
        public const int CLS_SETTER_IDX = -1;

        /// <summary>
        /// type, translator and type_id are ignored here, and the metatable is a new table; xLua
        /// instead reuses or creates the registry metatable named by the type's full name, or uses
        /// type_id when type is null.
        /// </summary>
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count,
            int getter_count, int setter_count, int type_id = -1)
        {
            KLua s = LuaAPI.S(L);
            s.CreateTable(0, meta_count + 8);
            s.CreateTable(0, method_count);
            s.CreateTable(0, getter_count);
            s.CreateTable(0, setter_count);
        }

        /// <summary>
        /// csIndexer, csNewIndexer, base_type and the array indexers are ignored here. Keys not
        /// found in the wrap's tables go to reflection through CfIndex and CfNewIndex, whereas xLua
        /// hands them to those functions and then on to the base type.
        /// </summary>
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer,
            lua_CSFunction csNewIndexer, Type base_type, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer)
        {
            translator.MakeObjectMeta(L, type);
        }

        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int class_field_count,
            int static_getter_count, int static_setter_count)
        {
            KLua s = LuaAPI.S(L);
            s.CreateTable(0, class_field_count + 1);
            s.CreateTable(0, 4);
            if (creator != null)
            {
                RegisterFunc(L, -1, "__call", creator);
            }
            s.CreateTable(0, static_getter_count);
            s.CreateTable(0, static_setter_count);
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            translator.MakeClass(L, type);
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, lua_CSFunction func)
        {
            KLua s = LuaAPI.S(L);
            int table = s.AbsIndex(idx);
            LuaAPI.lua_pushstring(L, name);
            ObjectTranslatorPool.Instance.Find(L).PushCSFunction(L, func);
            s.RawSet(table);
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj)
        {
            KLua s = LuaAPI.S(L);
            int table = s.AbsIndex(idx);
            LuaAPI.lua_pushstring(L, name);
            translator.PushAny(L, obj);
            s.RawSet(table);
        }
    }

    /// <summary>An error meant for the Lua script, raised without the "c# exception:" prefix.</summary>
    internal class LuaScriptError : Exception
    {
        public LuaScriptError(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Moves values between C# and one Lua state: C# objects become userdata (an id into a table of
    /// objects) with a metatable per type; Lua values become C# values of the type asked for.
    /// </summary>
    public partial class ObjectTranslator
    {
        // Explicit, so that the static fields of every part (the generated initialiser) are set
        // before the first translator is made.
        static ObjectTranslator()
        {
        }

        private const int Magic = 0x41554C58;
        private const LuaRegistry Registry = LuaRegistry.Index;

        internal readonly LuaEnv luaEnv;
        internal readonly IntPtr L0;

        private readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        private readonly Dictionary<object, int> reverseMap = new Dictionary<object, int>(new ObjectKeyComparer());
        private int nextId = 1;
        private readonly List<Type> types = new List<Type>();
        private readonly Dictionary<Type, int> typeIds = new Dictionary<Type, int>();
        private readonly Dictionary<Type, int> metaRefs = new Dictionary<Type, int>();
        private readonly Dictionary<Type, int> classRefs = new Dictionary<Type, int>();
        private readonly Dictionary<Type, Action<IntPtr>> wrapLoaders = new Dictionary<Type, Action<IntPtr>>();
        private readonly List<object> keepAlive = new List<object>();
        internal readonly ConcurrentQueue<int> releaseQueue = new ConcurrentQueue<int>();
        private readonly ConditionalWeakTable<Delegate, LuaFunction> bridges = new ConditionalWeakTable<Delegate, LuaFunction>();
        private readonly Dictionary<(Type, string, bool), MemberSet> memberCache = new Dictionary<(Type, string, bool), MemberSet>();

        private int errRef, wrapRef, objMetaRef, classRef, methodRef, getRef, setRef, cacheRef, tracebackRef;

        internal ObjectTranslator(LuaEnv env, IntPtr L)
        {
            luaEnv = env;
            L0 = L;
        }

        private static KLua S(IntPtr L)
        {
            return KLua.FromIntPtr(L);
        }

        private sealed class ObjectKeyComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return a is Enum ? a.Equals(b) : ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return o is Enum ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
            }
        }

        private sealed class MemberSet
        {
            public FieldInfo Field;
            public PropertyInfo Property;
            public MethodBase[] Methods;
            public Type Nested;
        }

        #region start

        private const string Bootstrap = @"
local cf = ...
local error, rawequal, rawget, rawset, setmetatable, select, tostring, type = error, rawequal, rawget, rawset, setmetatable, select, tostring, type
local getinfo = debug.getinfo
local ERR = {}
local function where()
  for level = 3, 20 do
    local info = getinfo(level, 'Sl')
    if not info then break end
    if info.source ~= '=[xlua]' and info.currentline > 0 then
      return info.short_src .. ':' .. info.currentline .. ': '
    end
  end
  return ''
end
local function check(a, ...)
  if rawequal(a, ERR) then error(where() .. tostring((...)), 0) end
  return a, ...
end
local function wrap(f) return function(...) return check(f(...)) end end
local index, newindex, eq, tostr, call, len = wrap(cf.index), wrap(cf.newindex), wrap(cf.eq), wrap(cf.tostring), wrap(cf.call), wrap(cf.len)
local sindex, snewindex, snew, invoke, import, printf = wrap(cf.sindex), wrap(cf.snewindex), wrap(cf.snew), wrap(cf.invoke), wrap(cf.import), wrap(cf.print)
local gc = cf.gc
local function make_obj_meta(meta, methods, getters, setters)
  meta.__index = function(o, k)
    local m = methods[k]
    if m ~= nil then return m end
    local g = getters[k]
    if g ~= nil then return g(o) end
    return index(o, k, methods)
  end
  meta.__newindex = function(o, k, v)
    local s = setters[k]
    if s ~= nil then s(o, v) return end
    newindex(o, k, v)
  end
  meta.__eq = eq
  meta.__tostring = tostr
  meta.__call = call
  meta.__len = len
  meta.__gc = gc
  return meta
end
local function make_class(cls, meta, getters, setters, tid)
  meta.__index = function(t, k)
    local g = getters[k]
    if g ~= nil then return g() end
    return sindex(tid, k, cls)
  end
  meta.__newindex = function(t, k, v)
    local s = setters[k]
    if s ~= nil then s(v) return end
    snewindex(tid, k, v)
  end
  if meta.__call == nil then
    meta.__call = function(t, ...) return snew(tid, ...) end
  end
  return setmetatable(cls, meta)
end
local function make_method(tid, name, static)
  return function(...) return invoke(tid, name, static, ...) end
end
local function make_ns(path)
  return setmetatable({}, { __index = function(t, k)
    if type(k) ~= 'string' then return nil end
    local full = path and (path .. '.' .. k) or k
    local v = import(full)
    if v == true then v = make_ns(full) end
    if v ~= nil then rawset(t, k, v) end
    return v
  end })
end
CS = make_ns(nil)
function typeof(c)
  if type(c) ~= 'table' then return nil end
  return rawget(c, 'UnderlyingSystemType')
end
print = function(...)
  local t = {}
  for i = 1, select('#', ...) do t[i] = tostring((select(i, ...))) end
  printf(table.concat(t, '\t'))
end
return ERR, wrap, make_obj_meta, make_class, make_method,
  function(t, k) return t[k] end, function(t, k, v) t[k] = v end,
  setmetatable({}, { __mode = 'v' }), debug.traceback
";

        internal void Init()
        {
            KLua s = S(L0);
            ThrowIfError(s, s.LoadBuffer(Encoding.UTF8.GetBytes(Bootstrap), "=[xlua]"));
            s.NewTable();
            AddCFunction(s, "index", CfIndex);
            AddCFunction(s, "newindex", CfNewIndex);
            AddCFunction(s, "eq", CfEq);
            AddCFunction(s, "tostring", CfToString);
            AddCFunction(s, "call", CfCall);
            AddCFunction(s, "len", CfLen);
            AddCFunction(s, "sindex", CfStaticIndex);
            AddCFunction(s, "snewindex", CfStaticNewIndex);
            AddCFunction(s, "snew", CfStaticNew);
            AddCFunction(s, "invoke", CfInvoke);
            AddCFunction(s, "import", CfImport);
            AddCFunction(s, "print", CfPrint);
            KeraLua.LuaFunction gc = CfGc;
            keepAlive.Add(gc);
            s.PushCFunction(gc);
            s.SetField(-2, "gc");
            ThrowIfError(s, s.PCall(1, 9, 0));
            tracebackRef = s.Ref(Registry);
            cacheRef = s.Ref(Registry);
            setRef = s.Ref(Registry);
            getRef = s.Ref(Registry);
            methodRef = s.Ref(Registry);
            classRef = s.Ref(Registry);
            objMetaRef = s.Ref(Registry);
            wrapRef = s.Ref(Registry);
            errRef = s.Ref(Registry);
        }

        /// <summary>A failed load or call: its message, on the top of the stack, as a LuaException.</summary>
        private static void ThrowIfError(KLua s, LuaStatus status)
        {
            if (status != LuaStatus.OK)
            {
                throw new LuaException(s.ToString(-1, false));
            }
        }

        private void AddCFunction(KLua s, string name, lua_CSFunction f)
        {
            s.PushCFunction(MakeDispatch(f));
            s.SetField(-2, name);
        }

        /// <summary>As xLua's generated initialiser: the wrap's __Register builds the tables of type.</summary>
        public void DelayWrapLoader(Type type, Action<IntPtr> loader)
        {
            wrapLoaders[type] = loader;
        }

        /// <summary>
        /// Runs every delayed loader when the LuaEnv is made, whereas xLua runs a type's loader
        /// only the first time that type is needed. Loaders added after this point still run
        /// lazily, through RunWrapLoader.
        /// </summary>
        internal void LoadAllWraps()
        {
            foreach (Type type in wrapLoaders.Keys.ToList())
            {
                Action<IntPtr> loader;
                if (wrapLoaders.TryGetValue(type, out loader))
                {
                    wrapLoaders.Remove(type);
                    loader(L0);
                }
            }
        }

        #endregion

        #region C# functions called by Lua

        private KeraLua.LuaFunction MakeDispatch(lua_CSFunction f)
        {
            KeraLua.LuaFunction d = L => Dispatch(L, f);
            keepAlive.Add(d);
            return d;
        }

        /// <summary>
        /// Runs a C# function for Lua; an exception or luaL_error becomes (ERR, message), which the
        /// Lua trampoline around every C# function raises as a Lua error.
        /// </summary>
        private int Dispatch(IntPtr L, lua_CSFunction f)
        {
            int n;
            try
            {
                n = f(L);
            }
            catch (Exception e)
            {
                n = LuaAPI.luaL_error(L, ErrorMessage(e));
            }
            if (n == LuaAPI.ErrorMarker)
            {
                KLua s = S(L);
                s.RawGetInteger(Registry, errRef);
                s.Insert(-2);
                return 2;
            }
            return n;
        }

        private static string ErrorMessage(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            if (e is LuaScriptError)
            {
                return e.Message;
            }
            if (e is LuaException)
            {
                return e.Message;
            }
            return "c# exception:" + e;
        }

        /// <summary>Pushes f as a Lua function (a trampoline that raises f's errors in Lua).</summary>
        internal void PushCSFunction(IntPtr L, lua_CSFunction f)
        {
            KLua s = S(L);
            s.RawGetInteger(Registry, wrapRef);
            s.PushCFunction(MakeDispatch(f));
            s.PCall(1, 1, 0);
        }

        private int CfGc(IntPtr L)
        {
            if (luaEnv.disposed)
            {
                return 0;
            }
            try
            {
                int id;
                if (TryGetId(S(L), 1, out id))
                {
                    object o;
                    if (objects.TryGetValue(id, out o))
                    {
                        objects.Remove(id);
                        int current;
                        if (o != null && reverseMap.TryGetValue(o, out current) && current == id)
                        {
                            reverseMap.Remove(o);
                        }
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        // (obj, key, methods)
        private int CfIndex(IntPtr L)
        {
            KLua s = S(L);
            object o = IndexedObject(L);
            Type type = o.GetType();
            if (s.Type(2) == LuaType.String)
            {
                string name = LuaAPI.lua_tostring(L, 2);
                MemberSet m = GetMembers(type, name, false);
                if (TryPushMember(L, m, o))
                {
                    return 1;
                }
                if (m.Methods != null)
                {
                    PushMethod(L, type, name, false);
                    return CacheResult(s);
                }
            }
            object value;
            if (TryIndexerGet(L, o, 2, out value))
            {
                Push(L, value);
                return 1;
            }
            s.PushNil();
            return 1;
        }

        // (obj, key, value)
        private int CfNewIndex(IntPtr L)
        {
            KLua s = S(L);
            object o = IndexedObject(L);
            Type type = o.GetType();
            string name = null;
            if (s.Type(2) == LuaType.String)
            {
                name = LuaAPI.lua_tostring(L, 2);
                if (TrySetMember(L, GetMembers(type, name, false), o))
                {
                    return 0;
                }
            }
            if (TryIndexerSet(L, o, 2, 3))
            {
                return 0;
            }
            throw new LuaScriptError(type.Name + " has no writable field or property " + (name ?? "for that key"));
        }

        /// <summary>The C# object indexed (argument 1); an error for anything else.</summary>
        private object IndexedObject(IntPtr L)
        {
            object o = FastGetCSObj(L, 1);
            if (o == null)
            {
                throw new LuaScriptError("attempt to index a C# object that is null or not a C# object");
            }
            return o;
        }

        /// <summary>Pushes the field or readable property of m on target (null: static); false if m has neither.</summary>
        private bool TryPushMember(IntPtr L, MemberSet m, object target)
        {
            if (m.Field != null)
            {
                Push(L, m.Field.GetValue(target));
                return true;
            }
            if (m.Property != null && m.Property.CanRead)
            {
                Push(L, m.Property.GetValue(target));
                return true;
            }
            return false;
        }

        /// <summary>Sets the writable field or property of m on target (null: static) to argument 3; false if m has neither.</summary>
        private bool TrySetMember(IntPtr L, MemberSet m, object target)
        {
            if (m.Field != null && !m.Field.IsInitOnly && !m.Field.IsLiteral)
            {
                m.Field.SetValue(target, ToObject(L, 3, m.Field.FieldType));
                return true;
            }
            if (m.Property != null && m.Property.CanWrite)
            {
                m.Property.SetValue(target, ToObject(L, 3, m.Property.PropertyType));
                return true;
            }
            return false;
        }

        /// <summary>Stores the value on the top in the cache table (argument 3) under the key (argument 2); it stays the one result.</summary>
        private static int CacheResult(KLua s)
        {
            s.PushCopy(2);
            s.PushCopy(-2);
            s.RawSet(3);
            return 1;
        }

        private int CfEq(IntPtr L)
        {
            object a = FastGetCSObj(L, 1);
            object b = FastGetCSObj(L, 2);
            S(L).PushBoolean(a == null ? b == null : a.Equals(b));
            return 1;
        }

        private int CfToString(IntPtr L)
        {
            object o = FastGetCSObj(L, 1);
            LuaAPI.lua_pushstring(L, o == null ? "null" : o.ToString() ?? "");
            return 1;
        }

        // (delegate, args...)
        private int CfCall(IntPtr L)
        {
            Delegate d = FastGetCSObj(L, 1) as Delegate;
            if (d == null)
            {
                throw new LuaScriptError("attempt to call a C# object that is not a delegate");
            }
            return CallOverloaded(L, new MethodBase[] { d.GetType().GetMethod("Invoke") }, d, 2, "delegate");
        }

        private int CfLen(IntPtr L)
        {
            ICollection c = FastGetCSObj(L, 1) as ICollection;
            if (c == null)
            {
                throw new LuaScriptError("attempt to get length of a C# object that is not a collection");
            }
            S(L).PushInteger(c.Count);
            return 1;
        }

        // (tid, key, cls)
        private int CfStaticIndex(IntPtr L)
        {
            KLua s = S(L);
            Type type = types[(int)s.ToInteger(1)];
            if (s.Type(2) != LuaType.String)
            {
                s.PushNil();
                return 1;
            }
            string name = LuaAPI.lua_tostring(L, 2);
            MemberSet m = GetMembers(type, name, true);
            if (TryPushMember(L, m, null))
            {
                return 1;
            }
            if (m.Methods != null || m.Nested != null)
            {
                if (m.Methods != null)
                {
                    PushMethod(L, type, name, true);
                }
                else
                {
                    PushClass(L, m.Nested);
                }
                return CacheResult(s);
            }
            s.PushNil();
            return 1;
        }

        // (tid, key, value)
        private int CfStaticNewIndex(IntPtr L)
        {
            KLua s = S(L);
            Type type = types[(int)s.ToInteger(1)];
            string name = LuaAPI.lua_tostring(L, 2);
            if (name != null && TrySetMember(L, GetMembers(type, name, true), null))
            {
                return 0;
            }
            throw new LuaScriptError(type.Name + " has no writable static field or property " + name);
        }

        // (tid, args...)
        private int CfStaticNew(IntPtr L)
        {
            KLua s = S(L);
            Type type = types[(int)s.ToInteger(1)];
            int top = s.GetTop();
            if (typeof(Delegate).IsAssignableFrom(type) && top == 2)
            {
                Push(L, ToObject(L, 2, type));
                return 1;
            }
            if (type.IsValueType && top == 1)
            {
                Push(L, Activator.CreateInstance(type));
                return 1;
            }
            ConstructorInfo[] ctors = type.GetConstructors();
            return CallOverloaded(L, ctors, null, 2, type.Name + " constructor");
        }

        // (tid, name, static, [self], args...)
        private int CfInvoke(IntPtr L)
        {
            KLua s = S(L);
            Type type = types[(int)s.ToInteger(1)];
            string name = LuaAPI.lua_tostring(L, 2);
            bool isStatic = s.ToBoolean(3);
            MemberSet m = GetMembers(type, name, isStatic);
            if (isStatic)
            {
                return CallOverloaded(L, m.Methods, null, 4, name);
            }
            object self = FastGetCSObj(L, 4);
            if (self == null || !type.IsInstanceOfType(self))
            {
                throw new LuaScriptError("invalid self for " + type.Name + "." + name + ": call it as obj:" + name + "(...)");
            }
            return CallOverloaded(L, m.Methods, self, 5, name);
        }

        // (full name) -> class table, true for a namespace, or nil
        private int CfImport(IntPtr L)
        {
            string name = LuaAPI.lua_tostring(L, 1);
            Type type = FindType(name);
            if (type != null)
            {
                PushClass(L, type);
            }
            else if (IsNamespace(name))
            {
                S(L).PushBoolean(true);
            }
            else
            {
                // A name that is neither a type nor a known namespace gives nil, so make_ns stores
                // nothing and CS.A.B ends there; xLua's CS instead makes a new namespace table for
                // any unknown name.
                S(L).PushNil();
            }
            return 1;
        }

        private int CfPrint(IntPtr L)
        {
            // Only the first argument is written, and it goes to the console; the Lua print in
            // Bootstrap first joins all its arguments with tabs. xLua's print logs through
            // UnityEngine.Debug.Log with a "LUA: " prefix.
            Console.Out.WriteLine(LuaAPI.lua_tostring(L, 1));
            return 0;
        }

        #endregion

        #region reflection

        private MemberSet GetMembers(Type type, string name, bool isStatic)
        {
            MemberSet m;
            var key = (type, name, isStatic);
            if (memberCache.TryGetValue(key, out m))
            {
                return m;
            }
            m = new MemberSet();
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            for (Type t = type; t != null && m.Field == null && m.Property == null; t = t.BaseType)
            {
                m.Field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (m.Field == null)
                {
                    m.Property = t.GetProperties(flags | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                }
            }
            if (m.Field == null && m.Property == null)
            {
                MethodInfo[] methods = type.GetMethods(flags | (isStatic ? BindingFlags.FlattenHierarchy : 0))
                    .Where(x => x.Name == name && !x.ContainsGenericParameters).ToArray();
                if (methods.Length > 0)
                {
                    m.Methods = methods;
                }
                else if (isStatic)
                {
                    m.Nested = type.GetNestedType(name, BindingFlags.Public);
                }
            }
            memberCache[key] = m;
            return m;
        }

        private int TypeId(Type type)
        {
            int id;
            if (!typeIds.TryGetValue(type, out id))
            {
                id = types.Count;
                types.Add(type);
                typeIds[type] = id;
            }
            return id;
        }

        private void PushMethod(IntPtr L, Type type, string name, bool isStatic)
        {
            KLua s = S(L);
            s.RawGetInteger(Registry, methodRef);
            s.PushInteger(TypeId(type));
            LuaAPI.lua_pushstring(L, name);
            s.PushBoolean(isStatic);
            s.PCall(3, 1, 0);
        }

        private static Type ElementType(Type collection)
        {
            if (collection.IsArray)
            {
                return collection.GetElementType();
            }
            Type list = FindGeneric(collection, typeof(IList<>)) ?? FindGeneric(collection, typeof(ICollection<>))
                ?? FindGeneric(collection, typeof(IEnumerable<>));
            return list != null ? list.GetGenericArguments()[0] : typeof(object);
        }

        private static Type FindGeneric(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return type;
            }
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == definition)
                {
                    return i;
                }
            }
            return null;
        }

        private bool TryIndexerGet(IntPtr L, object o, int keyIndex, out object value)
        {
            KLua s = S(L);
            value = null;
            IList list = o as IList;
            if (list != null && s.Type(keyIndex) == LuaType.Number)
            {
                value = list[(int)ToObject(L, keyIndex, typeof(int))];
                return true;
            }
            IDictionary dict = o as IDictionary;
            if (dict != null)
            {
                Type keyType = DictionaryArgument(o, 0);
                if (Match(L, keyIndex, keyType) > 0)
                {
                    object key = ToObject(L, keyIndex, keyType);
                    if (key != null && dict.Contains(key))
                    {
                        value = dict[key];
                    }
                }
                return true;
            }
            PropertyInfo indexer = FindIndexer(L, o, keyIndex, false);
            if (indexer != null)
            {
                value = indexer.GetValue(o, new[] { ToObject(L, keyIndex, indexer.GetIndexParameters()[0].ParameterType) });
                return true;
            }
            return false;
        }

        private bool TryIndexerSet(IntPtr L, object o, int keyIndex, int valueIndex)
        {
            KLua s = S(L);
            IList list = o as IList;
            if (list != null && s.Type(keyIndex) == LuaType.Number)
            {
                list[(int)ToObject(L, keyIndex, typeof(int))] = ToObject(L, valueIndex, ElementType(o.GetType()));
                return true;
            }
            IDictionary dict = o as IDictionary;
            if (dict != null)
            {
                dict[ToObject(L, keyIndex, DictionaryArgument(o, 0))] = ToObject(L, valueIndex, DictionaryArgument(o, 1));
                return true;
            }
            PropertyInfo indexer = FindIndexer(L, o, keyIndex, true);
            if (indexer != null)
            {
                indexer.SetValue(o, ToObject(L, valueIndex, indexer.PropertyType),
                    new[] { ToObject(L, keyIndex, indexer.GetIndexParameters()[0].ParameterType) });
                return true;
            }
            return false;
        }

        /// <summary>The key (0) or value (1) type of the dictionary o; object when o is not generic.</summary>
        private static Type DictionaryArgument(object o, int i)
        {
            Type d = FindGeneric(o.GetType(), typeof(IDictionary<,>));
            return d != null ? d.GetGenericArguments()[i] : typeof(object);
        }

        /// <summary>The first public indexer of o with one parameter that the key at keyIndex fits, readable or writable; or null.</summary>
        private PropertyInfo FindIndexer(IntPtr L, object o, int keyIndex, bool writable)
        {
            foreach (PropertyInfo p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = p.GetIndexParameters();
                if (ps.Length == 1 && (writable ? p.CanWrite : p.CanRead) && Match(L, keyIndex, ps[0].ParameterType) > 0)
                {
                    return p;
                }
            }
            return null;
        }

        private static bool IsParams(ParameterInfo p)
        {
            return p.ParameterType.IsArray && p.IsDefined(typeof(ParamArrayAttribute), false);
        }

        /// <summary>How well the Lua arguments from first to the top fit ps; -1 if they do not.</summary>
        private int Score(IntPtr L, ParameterInfo[] ps, int first, int top)
        {
            int score = 1;
            int li = first;
            for (int i = 0; i < ps.Length; i++)
            {
                ParameterInfo p = ps[i];
                if (p.ParameterType.IsByRef && p.IsOut)
                {
                    continue;
                }
                if (i == ps.Length - 1 && IsParams(p))
                {
                    if (li == top && Match(L, li, p.ParameterType) >= 2)
                    {
                        return score + 2;
                    }
                    Type element = p.ParameterType.GetElementType();
                    for (; li <= top; li++)
                    {
                        int ms = Match(L, li, element);
                        if (ms == 0)
                        {
                            return -1;
                        }
                        score += ms;
                    }
                    return score;
                }
                if (li > top)
                {
                    if (p.IsOptional)
                    {
                        continue;
                    }
                    return -1;
                }
                int mt = Match(L, li, p.ParameterType);
                if (mt == 0)
                {
                    return -1;
                }
                score += mt;
                li++;
            }
            return li <= top ? -1 : score;
        }

        private object[] BuildArgs(IntPtr L, ParameterInfo[] ps, int first, int top)
        {
            object[] args = new object[ps.Length];
            int li = first;
            for (int i = 0; i < ps.Length; i++)
            {
                ParameterInfo p = ps[i];
                Type pt = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                if (p.ParameterType.IsByRef && p.IsOut)
                {
                    args[i] = Default(pt);
                    continue;
                }
                if (i == ps.Length - 1 && IsParams(p))
                {
                    if (li == top && Match(L, li, p.ParameterType) >= 2)
                    {
                        args[i] = ToObject(L, li, p.ParameterType);
                        break;
                    }
                    Type element = pt.GetElementType();
                    Array rest = Array.CreateInstance(element, Math.Max(0, top - li + 1));
                    for (int k = 0; li <= top; li++, k++)
                    {
                        rest.SetValue(ToObject(L, li, element), k);
                    }
                    args[i] = rest;
                    break;
                }
                if (li > top)
                {
                    args[i] = p.HasDefaultValue && p.DefaultValue != null ? p.DefaultValue : Default(pt);
                    continue;
                }
                args[i] = ToObject(L, li, pt);
                li++;
            }
            return args;
        }

        /// <summary>Calls the best fitting of methods with the Lua arguments from first on; pushes result and ref/out values.</summary>
        private int CallOverloaded(IntPtr L, MethodBase[] methods, object target, int first, string name)
        {
            int top = S(L).GetTop();
            MethodBase best = null;
            int bestScore = -1;
            if (methods != null)
            {
                foreach (MethodBase m in methods)
                {
                    int score = Score(L, m.GetParameters(), first, top);
                    if (score > bestScore)
                    {
                        best = m;
                        bestScore = score;
                    }
                }
            }
            if (best == null)
            {
                throw new LuaScriptError("invalid arguments to " + name);
            }
            ParameterInfo[] ps = best.GetParameters();
            object[] args = BuildArgs(L, ps, first, top);
            object result;
            ConstructorInfo ctor = best as ConstructorInfo;
            result = ctor != null ? ctor.Invoke(args) : best.Invoke(target, args);
            int n = 0;
            if (ctor != null || ((MethodInfo)best).ReturnType != typeof(void))
            {
                Push(L, result);
                n++;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i].ParameterType.IsByRef)
                {
                    Push(L, args[i]);
                    n++;
                }
            }
            return n;
        }

        private static Type[] allTypesCache;
        private static HashSet<string> namespaces;
        private static int assemblyCount;
        private static readonly Dictionary<string, Type> typeByName = new Dictionary<string, Type>();

        private static void ScanAssemblies()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (namespaces != null && assemblies.Length == assemblyCount)
            {
                return;
            }
            assemblyCount = assemblies.Length;
            HashSet<string> found = new HashSet<string>();
            foreach (Assembly a in assemblies)
            {
                Type[] ts;
                try
                {
                    ts = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    ts = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in ts)
                {
                    string ns = t.Namespace;
                    while (!string.IsNullOrEmpty(ns) && found.Add(ns))
                    {
                        int dot = ns.LastIndexOf('.');
                        ns = dot < 0 ? null : ns.Substring(0, dot);
                    }
                }
            }
            namespaces = found;
            typeByName.Clear();
        }

        private static bool IsNamespace(string name)
        {
            ScanAssemblies();
            return namespaces.Contains(name);
        }

        private static Type FindType(string name)
        {
            ScanAssemblies();
            Type found;
            if (typeByName.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null && !t.IsGenericTypeDefinition)
                {
                    found = t;
                    break;
                }
            }
            typeByName[name] = found;
            return found;
        }

        #endregion

        #region C# to Lua

        public void PushAny(IntPtr L, object o)
        {
            Push(L, o);
        }

        public void Push(IntPtr L, object o)
        {
            KLua s = S(L);
            switch (o)
            {
                case null:
                    s.PushNil();
                    return;
                case bool b:
                    s.PushBoolean(b);
                    return;
                case string str:
                    LuaAPI.lua_pushstring(L, str);
                    return;
                case int i:
                    s.PushInteger(i);
                    return;
                case long l:
                    s.PushInteger(l);
                    return;
                case short sh:
                    s.PushInteger(sh);
                    return;
                case byte by:
                    s.PushInteger(by);
                    return;
                case sbyte sb:
                    s.PushInteger(sb);
                    return;
                case ushort us:
                    s.PushInteger(us);
                    return;
                case uint ui:
                    s.PushInteger(ui);
                    return;
                case ulong ul:
                    s.PushInteger(unchecked((long)ul));
                    return;
                case char c:
                    s.PushInteger(c);
                    return;
                case float f:
                    s.PushNumber(f);
                    return;
                case double d:
                    s.PushNumber(d);
                    return;
                case decimal m:
                    // decimal becomes a Lua float through double, so digits beyond double
                    // precision are lost; xLua pushes a decimal as its own userdata.
                    s.PushNumber((double)m);
                    return;
                case IntPtr p:
                    s.PushLightUserData(p);
                    return;
                case LuaBase lb:
                    s.RawGetInteger(Registry, lb.luaReference);
                    return;
            }
            Delegate del = o as Delegate;
            LuaFunction bridge;
            if (del != null && bridges.TryGetValue(del, out bridge))
            {
                s.RawGetInteger(Registry, bridge.luaReference);
                return;
            }
            PushObject(L, o);
        }

        private void PushObject(IntPtr L, object o)
        {
            KLua s = S(L);
            bool cacheable = !o.GetType().IsValueType || o is Enum;
            int id;
            if (cacheable && reverseMap.TryGetValue(o, out id))
            {
                s.RawGetInteger(Registry, cacheRef);
                if (s.RawGetInteger(-1, id) == LuaType.UserData)
                {
                    s.Remove(-2);
                    return;
                }
                s.Pop(2);
            }
            id = nextId++;
            objects[id] = o;
            if (cacheable)
            {
                reverseMap[o] = id;
            }
            IntPtr ud = s.NewUserData(8);
            Marshal.WriteInt32(ud, 0, Magic);
            Marshal.WriteInt32(ud, 4, id);
            PushTypeMetatable(L, o.GetType());
            s.SetMetaTable(-2);
            if (cacheable)
            {
                s.RawGetInteger(Registry, cacheRef);
                s.PushCopy(-2);
                s.RawSetInteger(-2, id);
                s.Pop(1);
            }
        }

        private void PushTypeMetatable(IntPtr L, Type type)
        {
            PushTypeTable(L, type, metaRefs, MakeObjectMeta);
        }

        /// <summary>
        /// Pushes refs[type]: made by the wrap of type if it has one not yet run, else by make from
        /// four empty tables (a table that reflects).
        /// </summary>
        private void PushTypeTable(IntPtr L, Type type, Dictionary<Type, int> refs, Action<IntPtr, Type> make)
        {
            KLua s = S(L);
            int r;
            if (!refs.TryGetValue(type, out r))
            {
                RunWrapLoader(L, type);
                if (!refs.TryGetValue(type, out r))
                {
                    s.NewTable();
                    s.NewTable();
                    s.NewTable();
                    s.NewTable();
                    make(L, type);
                    r = refs[type];
                }
            }
            s.RawGetInteger(Registry, r);
        }

        private void RunWrapLoader(IntPtr L, Type type)
        {
            Action<IntPtr> loader;
            if (wrapLoaders.TryGetValue(type, out loader))
            {
                wrapLoaders.Remove(type);
                loader(L);
            }
        }

        /// <summary>Turns (meta, methods, getters, setters) on the top of the stack into type's metatable; pops them.</summary>
        internal void MakeObjectMeta(IntPtr L, Type type)
        {
            KLua s = S(L);
            s.RawGetInteger(Registry, objMetaRef);
            s.Insert(-5);
            CallAndKeep(s, 4, metaRefs, type);
        }

        /// <summary>Turns (cls, meta, getters, setters) on the top of the stack into type's class table; pops them.</summary>
        internal void MakeClass(IntPtr L, Type type)
        {
            KLua s = S(L);
            LuaAPI.lua_pushstring(L, "UnderlyingSystemType");
            Push(L, type);
            s.RawSet(-6);
            s.RawGetInteger(Registry, classRef);
            s.Insert(-5);
            s.PushInteger(TypeId(type));
            CallAndKeep(s, 5, classRefs, type);
        }

        /// <summary>Calls the Lua function below nargs arguments; its result replaces refs[type] (a registry reference).</summary>
        private static void CallAndKeep(KLua s, int nargs, Dictionary<Type, int> refs, Type type)
        {
            ThrowIfError(s, s.PCall(nargs, 1, 0));
            int old;
            if (refs.TryGetValue(type, out old))
            {
                s.Unref(Registry, old);
            }
            refs[type] = s.Ref(Registry);
        }

        /// <summary>Pushes the class table of type (CS.Name): the wrap's, or one that reflects.</summary>
        internal void PushClass(IntPtr L, Type type)
        {
            PushTypeTable(L, type, classRefs, MakeClass);
        }

        #endregion

        #region Lua to C#

        /// <summary>The C# object of the userdata at index, or null.</summary>
        public object FastGetCSObj(IntPtr L, int index)
        {
            KLua s = S(L);
            if (s.Type(index) != LuaType.UserData)
            {
                return null;
            }
            int id;
            if (!TryGetId(s, index, out id))
            {
                return null;
            }
            object o;
            objects.TryGetValue(id, out o);
            return o;
        }

        /// <summary>The object id in the userdata at index, if it is one of this bridge's (8 bytes: Magic, id).</summary>
        private static bool TryGetId(KLua s, int index, out int id)
        {
            IntPtr p = s.ToUserData(index);
            if (p == IntPtr.Zero || s.RawLen(index) != 8 || Marshal.ReadInt32(p) != Magic)
            {
                id = 0;
                return false;
            }
            id = Marshal.ReadInt32(p, 4);
            return true;
        }

        public object GetObject(IntPtr L, int index, Type type)
        {
            return ToObject(L, index, type);
        }

        public void Get<T>(IntPtr L, int index, out T v)
        {
            v = (T)ToObject(L, index, typeof(T));
        }

        public T GetDelegate<T>(IntPtr L, int index) where T : class
        {
            return (T)ToObject(L, index, typeof(T));
        }

        public bool Assignable<T>(IntPtr L, int index)
        {
            return Match(L, index, typeof(T)) > 0;
        }

        public bool Assignable(IntPtr L, int index, Type type)
        {
            return Match(L, index, type) > 0;
        }

        private static object Default(Type type)
        {
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }

        private static bool IsIntegral(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return !t.IsEnum;
            }
            return false;
        }

        private static bool IsNumeric(Type t)
        {
            TypeCode c = Type.GetTypeCode(t);
            return IsIntegral(t) || (!t.IsEnum && (c == TypeCode.Single || c == TypeCode.Double || c == TypeCode.Decimal));
        }

        private static bool IsEngineObject(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.FullName == "UnityEngine.Object")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsCollectionInterface(Type t)
        {
            if (!t.IsGenericType)
            {
                return false;
            }
            Type d = t.GetGenericTypeDefinition();
            return d == typeof(IList<>) || d == typeof(ICollection<>) || d == typeof(IEnumerable<>) || d == typeof(IReadOnlyList<>)
                || d == typeof(IReadOnlyCollection<>) || d == typeof(IDictionary<,>) || d == typeof(IReadOnlyDictionary<,>);
        }

        /// <summary>0: the Lua value at index cannot become a type; 1..3: it can, higher for a closer fit.</summary>
        private int Match(IntPtr L, int index, Type type)
        {
            KLua s = S(L);
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            LuaType lt = s.Type(index);
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (lt == LuaType.Nil || lt == LuaType.None)
                {
                    return 2;
                }
                type = underlying;
            }
            bool isObject = type == typeof(object);
            switch (lt)
            {
                case LuaType.None:
                case LuaType.Nil:
                    return type.IsValueType ? 0 : 2;
                case LuaType.Boolean:
                    return type == typeof(bool) ? 3 : isObject ? 1 : 0;
                case LuaType.Number:
                    if (IsNumeric(type))
                    {
                        return s.IsInteger(index) == IsIntegral(type) ? 3 : 2;
                    }
                    return type.IsEnum || isObject ? 1 : 0;
                case LuaType.String:
                    return type == typeof(string) ? 3 : (isObject || type.IsEnum) ? 1 : 0;
                case LuaType.LightUserData:
                    return type == typeof(IntPtr) ? 3 : isObject ? 1 : 0;
                case LuaType.UserData:
                    {
                        object o = FastGetCSObj(L, index);
                        if (o == null)
                        {
                            return 0;
                        }
                        if (type.IsInstanceOfType(o))
                        {
                            return o.GetType() == type ? 3 : isObject ? 1 : 2;
                        }
                        if ((o is Enum || IsNumeric(o.GetType())) && (IsNumeric(type) || type.IsEnum))
                        {
                            return 1;
                        }
                        return 0;
                    }
                case LuaType.Function:
                    if (type == typeof(LuaFunction))
                    {
                        return 3;
                    }
                    return typeof(Delegate).IsAssignableFrom(type) && type != typeof(Delegate) && type != typeof(MulticastDelegate) ? 2 : isObject ? 1 : 0;
                case LuaType.Table:
                    if (type == typeof(LuaTable))
                    {
                        return 3;
                    }
                    if (isObject)
                    {
                        return 1;
                    }
                    if (type == typeof(Type))
                    {
                        return s.GetField(index, "UnderlyingSystemType") == LuaType.UserData ? PopAnd(s, 2) : PopAnd(s, 0);
                    }
                    if (type.IsArray || IsCollectionInterface(type) || (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string)))
                    {
                        return 2;
                    }
                    if (type.IsPrimitive || type == typeof(string) || typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract
                        || type.IsInterface || IsEngineObject(type) || type.IsEnum)
                    {
                        return 0;
                    }
                    return 1;
            }
            return 0;
        }

        private static int PopAnd(KLua s, int value)
        {
            s.Pop(1);
            return value;
        }

        private static InvalidCastException CastError(KLua s, int index, Type type)
        {
            return new InvalidCastException("cannot convert lua " + s.TypeName(s.Type(index)) + " to " + type);
        }

        /// <summary>The Lua value at index as a C# value of type.</summary>
        internal object ToObject(IntPtr L, int index, Type type)
        {
            KLua s = S(L);
            index = s.AbsIndex(index);
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            LuaType lt = s.Type(index);
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (lt == LuaType.Nil || lt == LuaType.None)
                {
                    return null;
                }
                type = underlying;
            }
            bool isObject = type == typeof(object);
            switch (lt)
            {
                case LuaType.None:
                case LuaType.Nil:
                    return Default(type);
                case LuaType.Boolean:
                    if (type == typeof(bool) || isObject)
                    {
                        return s.ToBoolean(index);
                    }
                    if (type == typeof(string))
                    {
                        return s.ToBoolean(index) ? "true" : "false";
                    }
                    break;
                case LuaType.Number:
                    return NumberTo(s, index, type);
                case LuaType.String:
                    {
                        string str = LuaAPI.lua_tostring(L, index);
                        if (type == typeof(string) || isObject)
                        {
                            return str;
                        }
                        if (type.IsEnum)
                        {
                            return Enum.Parse(type, str);
                        }
                        if (IsNumeric(type))
                        {
                            return Convert.ChangeType(double.Parse(str, System.Globalization.CultureInfo.InvariantCulture), type);
                        }
                        if (type == typeof(byte[]))
                        {
                            return s.ToBuffer(index, false);
                        }
                        break;
                    }
                case LuaType.LightUserData:
                    if (type == typeof(IntPtr) || isObject)
                    {
                        return s.ToUserData(index);
                    }
                    break;
                case LuaType.UserData:
                    {
                        object o = FastGetCSObj(L, index);
                        if (o == null || type.IsInstanceOfType(o))
                        {
                            return o;
                        }
                        if (type.IsEnum && (o is Enum || IsNumeric(o.GetType())))
                        {
                            return Enum.ToObject(type, Convert.ToInt64(o));
                        }
                        if (IsNumeric(type) && (o is Enum || IsNumeric(o.GetType())))
                        {
                            return Convert.ChangeType(o is Enum ? Convert.ToInt64(o) : o, type);
                        }
                        if (type == typeof(string))
                        {
                            return o.ToString();
                        }
                        break;
                    }
                case LuaType.Function:
                    if (type == typeof(LuaFunction) || isObject)
                    {
                        return new LuaFunction(RefAt(s, index), luaEnv);
                    }
                    if (typeof(Delegate).IsAssignableFrom(type))
                    {
                        return CreateDelegate(type, new LuaFunction(RefAt(s, index), luaEnv));
                    }
                    break;
                case LuaType.Table:
                    return TableTo(L, index, type);
            }
            throw CastError(s, index, type);
        }

        private static int RefAt(KLua s, int index)
        {
            s.PushCopy(index);
            return s.Ref(Registry);
        }

        private static object NumberTo(KLua s, int index, Type type)
        {
            bool isInt = s.IsInteger(index);
            long l = isInt ? s.ToInteger(index) : 0;
            double d = s.ToNumber(index);
            if (type == typeof(object))
            {
                if (!isInt)
                {
                    return d;
                }
                return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, isInt ? l : (long)d);
            }
            if (IsIntegral(type))
            {
                return Convert.ChangeType(isInt ? l : (long)d, type);
            }
            if (IsNumeric(type))
            {
                return Convert.ChangeType(isInt ? l : d, type);
            }
            if (type == typeof(string))
            {
                s.PushCopy(index);
                string str = LuaAPI.lua_tostring(s.Handle, -1);
                s.Pop(1);
                return str;
            }
            if (type == typeof(char))
            {
                return (char)l;
            }
            if (type == typeof(bool))
            {
                throw CastError(s, index, type);
            }
            throw CastError(s, index, type);
        }

        private object TableTo(IntPtr L, int index, Type type)
        {
            KLua s = S(L);
            if (type == typeof(LuaTable) || type == typeof(object))
            {
                return new LuaTable(RefAt(s, index), luaEnv);
            }
            if (type == typeof(Type))
            {
                s.GetField(index, "UnderlyingSystemType");
                object t = FastGetCSObj(L, -1);
                s.Pop(1);
                if (t is Type)
                {
                    return t;
                }
                throw CastError(s, index, type);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                int n = (int)s.RawLen(index);
                Array array = Array.CreateInstance(element, n);
                for (int i = 1; i <= n; i++)
                {
                    array.SetValue(ItemAt(L, index, i, element), i - 1);
                }
                return array;
            }
            Type dict = FindGeneric(type, typeof(IDictionary<,>)) ?? FindGeneric(type, typeof(IReadOnlyDictionary<,>));
            if (dict != null)
            {
                Type[] kv = dict.GetGenericArguments();
                Type concrete = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(kv) : type;
                object result = Activator.CreateInstance(concrete);
                IDictionary target = result as IDictionary;
                MethodInfo add = target == null ? concrete.GetMethod("Add", kv) : null;
                ForEachPair(s, index, () =>
                {
                    if (Match(L, -2, kv[0]) > 0)
                    {
                        object key = ToObject(L, -2, kv[0]);
                        object value = ToObject(L, -1, kv[1]);
                        if (target != null)
                        {
                            target[key] = value;
                        }
                        else
                        {
                            add.Invoke(result, new[] { key, value });
                        }
                    }
                });
                return result;
            }
            Type seq = FindGeneric(type, typeof(IEnumerable<>));
            if (seq != null && type != typeof(string))
            {
                Type element = seq.GetGenericArguments()[0];
                Type concrete = type.IsInterface ? typeof(List<>).MakeGenericType(element) : type;
                MethodInfo add = concrete.GetMethod("Add", new[] { element });
                if (add != null)
                {
                    object result = Activator.CreateInstance(concrete);
                    int n = (int)s.RawLen(index);
                    for (int i = 1; i <= n; i++)
                    {
                        add.Invoke(result, new[] { ItemAt(L, index, i, element) });
                    }
                    return result;
                }
            }
            if (Match(L, index, type) == 0)
            {
                throw CastError(s, index, type);
            }
            return TableToInstance(L, index, type);
        }

        /// <summary>A struct or class from a table: {1, 2} through a constructor of that many arguments, or {x = 1, y = 2} by field/property names.</summary>
        private object TableToInstance(IntPtr L, int index, Type type)
        {
            KLua s = S(L);
            int n = (int)s.RawLen(index);
            if (n > 0)
            {
                foreach (ConstructorInfo ctor in type.GetConstructors())
                {
                    ParameterInfo[] ps = ctor.GetParameters();
                    if (ps.Length != n)
                    {
                        continue;
                    }
                    bool fits = true;
                    for (int i = 0; i < n && fits; i++)
                    {
                        s.RawGetInteger(index, i + 1);
                        fits = Match(L, -1, ps[i].ParameterType) > 0;
                        s.Pop(1);
                    }
                    if (!fits)
                    {
                        continue;
                    }
                    object[] args = new object[n];
                    for (int i = 0; i < n; i++)
                    {
                        args[i] = ItemAt(L, index, i + 1, ps[i].ParameterType);
                    }
                    return ctor.Invoke(args);
                }
            }
            object o;
            if (type.IsValueType)
            {
                o = Activator.CreateInstance(type);
            }
            else
            {
                ConstructorInfo ctor0 = type.GetConstructor(Type.EmptyTypes);
                if (ctor0 == null)
                {
                    throw new InvalidCastException("cannot make " + type + " from a lua table: no constructor without arguments");
                }
                o = ctor0.Invoke(null);
            }
            ForEachPair(s, index, () =>
            {
                if (s.Type(-2) == LuaType.String)
                {
                    string name = LuaAPI.lua_tostring(L, -2);
                    const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
                    FieldInfo f = type.GetField(name, flags) ?? type.GetField(name, flags | BindingFlags.IgnoreCase);
                    if (f != null && !f.IsInitOnly && !f.IsLiteral)
                    {
                        f.SetValue(o, ToObject(L, -1, f.FieldType));
                    }
                    else
                    {
                        PropertyInfo p = type.GetProperties(flags).FirstOrDefault(x => x.Name == name && x.CanWrite && x.GetIndexParameters().Length == 0)
                            ?? type.GetProperties(flags).FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)
                                && x.CanWrite && x.GetIndexParameters().Length == 0);
                        if (p != null)
                        {
                            p.SetValue(o, ToObject(L, -1, p.PropertyType));
                        }
                    }
                }
            });
            return o;
        }

        /// <summary>t[i] of the table t at index, as a C# value of type.</summary>
        private object ItemAt(IntPtr L, int index, int i, Type type)
        {
            KLua s = S(L);
            s.RawGetInteger(index, i);
            try
            {
                return ToObject(L, -1, type);
            }
            finally
            {
                s.Pop(1);
            }
        }

        /// <summary>Runs body for each key/value pair of the table at index, with the key at -2 and the value at -1.</summary>
        private static void ForEachPair(KLua s, int index, Action body)
        {
            s.PushNil();
            while (s.Next(index))
            {
                try
                {
                    body();
                }
                catch
                {
                    s.Pop(2);
                    throw;
                }
                s.Pop(1);
            }
        }

        #endregion

        #region calls from C# into Lua

        private static readonly ConcurrentDictionary<Type, Func<LuaFunction, Delegate>> delegateFactories =
            new ConcurrentDictionary<Type, Func<LuaFunction, Delegate>>();

        /// <summary>A delegate of type that calls f: arguments pushed in, results converted to the return type and out parameters.</summary>
        internal Delegate CreateDelegate(Type type, LuaFunction f)
        {
            Delegate d = delegateFactories.GetOrAdd(type, DelegateBuilder.Build)(f);
            bridges.AddOrUpdate(d, f);
            return d;
        }

        internal void ReleaseRefs()
        {
            if (luaEnv.disposed)
            {
                return;
            }
            KLua s = S(L0);
            int r;
            while (releaseQueue.TryDequeue(out r))
            {
                s.Unref(Registry, r);
            }
        }

        private string ErrorText(KLua s, int index)
        {
            LuaType t = s.Type(index);
            if (t == LuaType.String || t == LuaType.Number)
            {
                return LuaAPI.lua_tostring(s.Handle, index);
            }
            object o = FastGetCSObj(s.Handle, index);
            if (o != null)
            {
                return o.ToString();
            }
            return "(error object is a " + s.TypeName(t) + " value)";
        }

        /// <summary>
        /// pcall with a traceback handler of what push left on the stack above the handler; the
        /// results are converted to resultTypes (all as object when it is null).
        /// </summary>
        private object[] ProtectedCall(Func<KLua, int> push, Type[] resultTypes)
        {
            IntPtr L = L0;
            KLua s = S(L);
            ReleaseRefs();
            int oldTop = s.GetTop();
            try
            {
                s.RawGetInteger(Registry, tracebackRef);
                int nargs = push(s);
                if (nargs < 0)
                {
                    throw new LuaException(ErrorText(s, -1));
                }
                if (s.PCall(nargs, LuaAPI.LUA_MULTRET, oldTop + 1) != LuaStatus.OK)
                {
                    throw new LuaException(ErrorText(s, -1));
                }
                int nres = s.GetTop() - oldTop - 1;
                object[] results;
                if (resultTypes == null)
                {
                    results = new object[nres];
                    for (int i = 0; i < nres; i++)
                    {
                        results[i] = ToObject(L, oldTop + 2 + i, typeof(object));
                    }
                }
                else
                {
                    results = new object[resultTypes.Length];
                    for (int i = 0; i < resultTypes.Length; i++)
                    {
                        results[i] = i < nres ? ToObject(L, oldTop + 2 + i, resultTypes[i]) : Default(resultTypes[i]);
                    }
                }
                return results;
            }
            finally
            {
                s.SetTop(oldTop);
            }
        }

        internal object[] CallFunction(int funcRef, object[] args, Type[] resultTypes)
        {
            return ProtectedCall(s =>
            {
                s.RawGetInteger(Registry, funcRef);
                int n = args == null ? 0 : args.Length;
                for (int i = 0; i < n; i++)
                {
                    Push(s.Handle, args[i]);
                }
                return n;
            }, resultTypes);
        }

        internal object[] DoString(byte[] chunk, string chunkName, LuaTable env)
        {
            return ProtectedCall(s =>
            {
                if (s.LoadBuffer(chunk, chunkName) != LuaStatus.OK)
                {
                    return -1;
                }
                if (env != null)
                {
                    s.RawGetInteger(Registry, env.luaReference);
                    s.SetUpValue(-2, 1);
                }
                return 0;
            }, null);
        }

        internal object GetField(int tableRef, object key, Type type)
        {
            return ProtectedCall(s =>
            {
                s.RawGetInteger(Registry, getRef);
                s.RawGetInteger(Registry, tableRef);
                Push(s.Handle, key);
                return 2;
            }, new[] { type })[0];
        }

        internal void SetField(int tableRef, object key, object value)
        {
            ProtectedCall(s =>
            {
                s.RawGetInteger(Registry, setRef);
                s.RawGetInteger(Registry, tableRef);
                Push(s.Handle, key);
                Push(s.Handle, value);
                return 3;
            }, new Type[0]);
        }

        internal void SetMetaTable(int tableRef, LuaTable meta)
        {
            KLua s = S(L0);
            s.RawGetInteger(Registry, tableRef);
            if (meta == null)
            {
                s.PushNil();
            }
            else
            {
                s.RawGetInteger(Registry, meta.luaReference);
            }
            s.SetMetaTable(-2);
            s.Pop(1);
        }

        internal int NewTableRef()
        {
            KLua s = S(L0);
            ReleaseRefs();
            s.NewTable();
            return s.Ref(Registry);
        }

        internal int GlobalsRef()
        {
            KLua s = S(L0);
            s.PushGlobalTable();
            return s.Ref(Registry);
        }

        #endregion
    }
}
