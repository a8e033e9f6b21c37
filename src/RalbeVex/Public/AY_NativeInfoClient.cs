/*
 * Supplies the screen scale through a shared static instance typed by IAY_NativeInfoClient. The
 * base class returns 1; the iOS subclass reads the value from native code through P/Invoke.
 * createInstance builds the Android subclass, which inherits the base value.
 */
using System.Runtime.InteropServices;

namespace RalbeVex.Public
{
    internal class AY_NativeInfoClient : IAY_NativeInfoClient
    {
        public static readonly IAY_NativeInfoClient Instance =  createInstance();

        private static IAY_NativeInfoClient createInstance()
        {
            return new AY_NativeInfoClientAndroid();
        }

        public virtual float GetScreenScale()
        {
            return 1f;
        }
    }

    internal class AY_NativeInfoClientAndroid : AY_NativeInfoClient
    {

    }

    internal class AY_NativeInfoClientiOS : AY_NativeInfoClient
    {
        [DllImport("__Internal")]
        static extern float _GetScreenScale();

        public override float GetScreenScale()
        {
            return _GetScreenScale();
        }
    }
}
