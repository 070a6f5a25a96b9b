/*
 * Creates plugin instances from assembly files, either through an isolated context or by direct
 * reflection. The class is a lazily created singleton reached through Instance and holds no other
 * state. CreateInstance picks the type by simple name when one is given, and otherwise takes the
 * first exported concrete type that can be used as T.
 */
using System;
using System.Linq;
using System.Reflection;
using Common.Generator;

namespace Common.Utils
{
    public class AssemblyManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance once, on first access, even
        /// when threads race for it.
        /// </summary>
        private static readonly Lazy<AssemblyManager> Lazy = new Lazy<AssemblyManager>(() => new AssemblyManager());

        public static AssemblyManager Instance => Lazy.Value;

        public T LoadIsolatedPlugin<T>(string path, string typeName)
            where T : class
        {
            // A new context is created on every call, and Initialize is called on it before
            // GetPlugin.
            var context = new IsolatedPluginContext<T>(path, typeName);
            context.Initialize();
            return context.GetPlugin();
        }

        /// <summary>
        ///     创建指定程序集路径中的类型的实例。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">程序集路径</param>
        /// <param name="typeName">类型名称</param>
        public T CreateInstance<T>(string path, string typeName)
            where T : class
        {
            try
            {
                //加载组件
                var assembly = Assembly.LoadFrom(path);
                // With a type name, the match is on Type.Name, which is the simple name without
                // namespace, compared case-sensitively. GetTypes includes non-public types, and
                // the first match wins if two namespaces share the name.
                if (!string.IsNullOrEmpty(typeName))
                {
                    // 如果指定了类型名称，可以直接通过类型名称创建实例
                    var type = assembly?.GetTypes().FirstOrDefault(p => p.Name.Equals(typeName));
                    if (type == null) throw new InvalidOperationException($"在插件 {path} 中未找到类型: {typeName}");

                    // 检查类型是否实现了 IPlugin 接口
                    if (!typeof(T).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract)
                        throw new InvalidOperationException($"类型 {typeName} 未实现 IPlugin 接口或不能实例化");
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // chosen type.
                    return (T)Activator.CreateInstance(type);
                }

                // Without a type name, only public exported types are searched, and the first
                // concrete T in GetExportedTypes order is used.
                var f = assembly?.GetExportedTypes().FirstOrDefault(p =>
                    typeof(T).IsAssignableFrom(p) && p is { IsInterface: false, IsAbstract: false });
                if (default(Type) != f) return (T)Activator.CreateInstance(f);
            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown unchanged, so callers
                // still see it.
                Console.WriteLine(ex);
                throw;
            }

            // Reached only when no type name was given and no exported type matched; for a
            // reference type T this is null.
            return default;
        }
    }
}
