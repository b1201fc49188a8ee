// Part of the replacement of the xLua runtime on KeraLua (a real Lua 5.4), not xLua itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace XLua
{
    /// <summary>A Lua error, seen from C#; Message is the Lua message with its traceback.</summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    /// <summary>One Lua state with the CS bridge and the generated wraps registered.</summary>
    public class LuaEnv : IDisposable
    {
        private static List<Action<LuaEnv, ObjectTranslator>> initers;

        internal KeraLua.Lua state;
        internal ObjectTranslator translator;
        internal bool disposed;

        /// <summary>Called by the generated initialiser (XLua_Gen_Initer_Register__) to register its wraps in every new LuaEnv.</summary>
        public static void AddIniter(Action<LuaEnv, ObjectTranslator> initer)
        {
            if (initers == null)
            {
                initers = new List<Action<LuaEnv, ObjectTranslator>>();
            }
            initers.Add(initer);
        }

        public LuaEnv()
        {
            state = new KeraLua.Lua(true);
            translator = new ObjectTranslator(this, state.Handle);
            ObjectTranslatorPool.Instance.Add(state.Handle, translator);
            translator.Init();
            if (initers != null)
            {
                foreach (Action<LuaEnv, ObjectTranslator> initer in initers)
                {
                    initer(this, translator);
                }
            }
            translator.LoadAllWraps();
            Global = new LuaTable(translator.GlobalsRef(), this);
        }

        public IntPtr L
        {
            get { return state.Handle; }
        }

        /// <summary>The global table (_G).</summary>
        public LuaTable Global { get; private set; }

        /// <summary>Runs chunk; with env, the chunk's globals are read and written in env. Returns the chunk's results.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            CheckAlive();
            return translator.DoString(Encoding.UTF8.GetBytes(chunk ?? ""), chunkName, env);
        }

        public LuaTable NewTable()
        {
            CheckAlive();
            return new LuaTable(translator.NewTableRef(), this);
        }

        internal void CheckAlive()
        {
            if (disposed)
            {
                throw new InvalidOperationException("LuaEnv has been disposed");
            }
        }

        /// <summary>
        /// Disposes even while C# delegates made from Lua functions are still alive; xLua's Dispose
        /// throws InvalidOperationException in that case.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            ObjectTranslatorPool.Instance.Remove(state.Handle);
            state.Dispose();
        }
    }

    /// <summary>A Lua value held by C# (a registry reference).</summary>
    public abstract class LuaBase : IDisposable
    {
        protected internal int luaReference;
        protected internal LuaEnv luaEnv;
        private bool released;

        protected LuaBase(int reference, LuaEnv env)
        {
            luaReference = reference;
            luaEnv = env;
        }

        ~LuaBase()
        {
            Release();
        }

        /// <summary>
        /// Like the finalizer, this only queues the registry reference, and ReleaseRefs frees it at
        /// the next ProtectedCall or NewTableRef; xLua's Dispose frees the reference at once, and
        /// only its finalizer queues it.
        /// </summary>
        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        private void Release()
        {
            if (!released)
            {
                released = true;
                if (luaEnv != null && !luaEnv.disposed)
                {
                    luaEnv.translator.releaseQueue.Enqueue(luaReference);
                }
            }
        }

        internal ObjectTranslator Translator
        {
            get
            {
                luaEnv.CheckAlive();
                return luaEnv.translator;
            }
        }
    }

    public class LuaTable : LuaBase
    {
        internal LuaTable(int reference, LuaEnv env) : base(reference, env)
        {
        }

        /// <summary>t[key] (metamethods apply), converted to T.</summary>
        public T Get<T>(string key)
        {
            return (T)Translator.GetField(luaReference, key, typeof(T));
        }

        /// <summary>t[key] = value (metamethods apply).</summary>
        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            Translator.SetField(luaReference, key, value);
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            Translator.SetMetaTable(luaReference, metaTable);
        }

        public override string ToString()
        {
            return "table :" + luaReference;
        }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(int reference, LuaEnv env) : base(reference, env)
        {
        }

        /// <summary>Calls the function; its results come back as C# objects.</summary>
        public object[] Call(params object[] args)
        {
            return Translator.CallFunction(luaReference, args, null);
        }

        /// <summary>Used by delegates made from this function: results converted to resultTypes.</summary>
        public object[] InvokeForDelegate(object[] args, Type[] resultTypes)
        {
            return Translator.CallFunction(luaReference, args, resultTypes);
        }

        public override string ToString()
        {
            return "function :" + luaReference;
        }
    }

    /// <summary>Builds, once per delegate type, a factory of delegates that call a LuaFunction.</summary>
    internal static class DelegateBuilder
    {
        private static readonly MethodInfo invokeMethod = typeof(LuaFunction).GetMethod("InvokeForDelegate");

        public static Func<LuaFunction, Delegate> Build(Type delegateType)
        {
            MethodInfo invoke = delegateType.GetMethod("Invoke");
            ParameterInfo[] ps = invoke.GetParameters();
            ParameterExpression function = Expression.Parameter(typeof(LuaFunction), "function");
            ParameterExpression[] parameters = ps.Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            List<Expression> inputs = new List<Expression>();
            List<Type> resultTypes = new List<Type>();
            if (invoke.ReturnType != typeof(void))
            {
                resultTypes.Add(invoke.ReturnType);
            }
            List<int> byRef = new List<int>();
            for (int i = 0; i < ps.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                if (pt.IsByRef)
                {
                    byRef.Add(i);
                    resultTypes.Add(pt.GetElementType());
                    if (ps[i].IsOut)
                    {
                        continue;
                    }
                }
                inputs.Add(Expression.Convert(parameters[i], typeof(object)));
            }
            ParameterExpression results = Expression.Variable(typeof(object[]), "results");
            List<Expression> body = new List<Expression>();
            body.Add(Expression.Assign(results, Expression.Call(function, invokeMethod,
                Expression.NewArrayInit(typeof(object), inputs), Expression.Constant(resultTypes.ToArray()))));
            int slot = invoke.ReturnType != typeof(void) ? 1 : 0;
            foreach (int i in byRef)
            {
                Type element = ps[i].ParameterType.GetElementType();
                body.Add(Expression.Assign(parameters[i],
                    Expression.Convert(Expression.ArrayIndex(results, Expression.Constant(slot++)), element)));
            }
            if (invoke.ReturnType != typeof(void))
            {
                body.Add(Expression.Convert(Expression.ArrayIndex(results, Expression.Constant(0)), invoke.ReturnType));
            }
            else
            {
                body.Add(Expression.Empty());
            }
            LambdaExpression inner = Expression.Lambda(delegateType, Expression.Block(invoke.ReturnType, new[] { results }, body), parameters);
            Expression<Func<LuaFunction, Delegate>> outer =
                Expression.Lambda<Func<LuaFunction, Delegate>>(Expression.Convert(inner, typeof(Delegate)), function);
            return outer.Compile();
        }
    }
}
