/*
 * Loads an assembly file and creates an instance of the first concrete type that can be used as T
 * and that a caller-supplied selector accepts. A missing file, an assembly with no implementation
 * of T, and implementations all rejected by the selector each raise their own exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Common.Utils
{
    public class AssemblyUtil
    {
        /// <summary>
        ///     加载实现某接口（或基类）的类型
        /// </summary>
        /// <param name="dllPath">程序集路径</param>
        /// <param name="selector">接受找到的实际类型并判断是否可选</param>
        /// <exception cref="FileNotFoundException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <returns></returns>
        public static T LoadAssembly<T>(string dllPath, Func<Type, bool> selector) where T : class
        {
            if (!File.Exists(dllPath)) throw new FileNotFoundException("插件文件未找到:" + dllPath);

            // GetTypes below also returns non-public types, so internal implementations are
            // candidates too.
            var asm = Assembly.LoadFrom(dllPath);

            //只选择可以作为 T 使用 的类型（非接口，非抽象）
            var candidates = asm.GetTypes()
                .Where(p => typeof(T).IsAssignableFrom(p) && !p.IsInterface && !p.IsAbstract)
                .ToList();

            if (!candidates.Any())
                throw new InvalidOperationException($"未找到任何实现{typeof(T).Name}的类型");

            // The selector sees only the concrete candidates, in GetTypes order; a selector of t
            // => true takes the first one.
            var type = candidates.FirstOrDefault(selector);
            if (default(Type) == type)
                throw new InvalidOperationException("没有匹配 selector 的实现类型。");

            return (T)Activator.CreateInstance(type);
        }
    }
}
