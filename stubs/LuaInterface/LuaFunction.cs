// Stand-in for tolua's LuaInterface.LuaFunction, LuaByteBuffer, LuaCSFunction, LuaException and MonoPInvokeCallbackAttribute.
using System;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) => Type = type;

        public Type Type { get; }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    // Bytes that go to Lua as a Lua string.
    public class LuaByteBuffer
    {
        public byte[] buffer;

        public LuaByteBuffer(byte[] buf) => buffer = buf;
    }

    // A Lua function held in the registry of its state.
    public class LuaFunction : IDisposable
    {
        readonly LuaState state;
        int reference;

        internal LuaFunction(LuaState state, int reference)
        {
            this.state = state;
            this.reference = reference;
        }

        // Lua errors come back as LuaException (message with Lua traceback).
        public object[] Call(params object[] args)
        {
            if (reference == 0)
            {
                throw new LuaException("the LuaFunction is disposed");
            }
            return state.Call(reference, args);
        }

        public void Call<T>(T arg) => Call(new object[] { arg });

        public void Dispose()
        {
            if (reference != 0 && !state.IsDisposed)
            {
                state.Unref(reference);
            }
            reference = 0;
        }

        internal void Push(LuaState target, KeraLua.Lua l)
        {
            if (target != state || reference == 0)
            {
                throw new LuaException("the LuaFunction belongs to another or a disposed state");
            }
            l.RawGetInteger(KeraLua.LuaRegistry.Index, reference);
        }
    }
}
