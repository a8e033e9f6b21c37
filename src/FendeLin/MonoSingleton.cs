/*
 * Gives each subclass T one shared component, reached through the static Instance property. The
 * getter first reuses any T already in the scene. Otherwise it builds a new GameObject named "_"
 * plus the type name, carrying T. CreateInstance goes through that getter and then runs the
 * OnCreate hook.
 */
using UnityEngine;

namespace FendeLin
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance ;

        public static T Instance
        {

            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(T)) as T;
                    if (instance == null)
                    {
                        instance = (new GameObject("_" + typeof(T).Name)).AddComponent<T>();
                        DontDestroyOnLoad(instance);
                    }
                }
                return instance;

            }
        }

        void OnApplicationQuit()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        //如果仅仅单例有一些参数需要初始化该方法赋值
        public static T CreateInstance()
        {
            if (Instance != null)
            {
                // OnCreate runs on every CreateInstance call, not only the first one.
                Instance.OnCreate();
            }
            return Instance;
        }

        // 对单例参数赋值使用
        protected virtual void OnCreate()
        {

        }
    }
}
