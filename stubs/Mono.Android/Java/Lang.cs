// Stand-in for Java.Lang.Object and Java.Lang.Runnable of the Mono.Android binding.
using System;

namespace Java.Lang
{
    /// <summary>Base of the bound Java types.</summary>
    public class Object : IDisposable
    {
        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface IRunnable
    {
        void Run();
    }

    /// <summary>A Runnable that runs the given action.</summary>
    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action action)
        {
            _action = action;
        }

        public virtual void Run() => _action?.Invoke();
    }
}
