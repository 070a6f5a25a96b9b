/*
 * Loads a plugin assembly into its own AppDomain and hands back a TPlugin instance created there.
 * The context builds the domain, creates a PluginLoaderProxy inside it, and asks that proxy to
 * load the assembly and instantiate a matching type. Initialize and GetPlugin forward to the
 * proxy. Dispose unloads the whole domain and clears both fields, so later calls do nothing or
 * return null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;

namespace Common.Generator;

/// <summary>
/// 完全隔离的插件上下文，位于不同的AppDomain中
/// 此设计确保插件运行时与主应用程序进行真正隔离
/// 插件产生的内存会增加，当然，也可以手动释放
/// </summary>
public class IsolatedPluginContext<TPlugin> : IDisposable where TPlugin : class
{
    private AppDomain? _appDomain;
    /// <summary>
    /// _proxy refers to an object living in the plugin domain; every call on it, and the plugin
    /// instance it returns, crosses the domain boundary through remoting.
    /// </summary>
    private PluginLoaderProxy<TPlugin>? _proxy;
    private readonly string _path;
    /// <summary>
    /// Both constructors build the domain and load the plugin at once, so a bad path or type name
    /// surfaces as an exception from the constructor.
    /// </summary>
    public IsolatedPluginContext(string pluginPath)
    {
        this._path = pluginPath;
        this.CreatePluginDomain();
    }
    public IsolatedPluginContext(string pluginPath, string? typeName)
    {
        this._path = pluginPath;
        this.CreatePluginDomain(typeName);
    }
    // 初始化插件
    public void Initialize() { this._proxy?.Initialize(); }
    // 获取插件实例（通过代理间接访问）
    public TPlugin? GetPlugin() { return this._proxy?.GetPlugin(); }
    private void CreatePluginDomain(string? typeName = null)
    {
        // 创建插件域的安全上下文
        string appBase = AppDomain.CurrentDomain.BaseDirectory;
        // The plugin's folder becomes the private probing path while the host's base directory
        // stays the application base, so this assembly, which holds the proxy type, can be loaded
        // in the new domain.
        string privatePath = Path.GetDirectoryName(this._path)!;

        // 创建域配置
        AppDomainSetup setup = new AppDomainSetup
        {
            ApplicationBase = appBase,
            PrivateBinPath = privatePath,
            ApplicationName = $"PluginDomain_{Guid.NewGuid()}",
            DisallowCodeDownload = true,
            DisallowBindingRedirects = false,
            ShadowCopyFiles = "true" // 避免文件被锁定
        };

        // 创建新AppDomain
        this._appDomain = AppDomain.CreateDomain(
            "PluginDomain_" + Path.GetFileNameWithoutExtension(this._path),
            null,
            setup);

        // 创建代理实例
        this._proxy = (PluginLoaderProxy<TPlugin>)this._appDomain.CreateInstanceAndUnwrap(
                          Assembly.GetExecutingAssembly().FullName!,
                          typeof(PluginLoaderProxy<TPlugin>).FullName!);


        // 通过代理加载插件. A failed load unloads the new domain before its exception goes on.
        try
        {
            this._proxy.LoadPlugin(this._path,typeName);
        }
        catch
        {
            // When the constructor throws, the caller never receives an instance it could dispose,
            // so the new domain has to be unloaded here.
            this.Dispose();
            throw;
        }
    }

    /// <summary>
    /// A second call finds _appDomain null and does nothing; unload errors are only printed, and
    /// the fields are cleared either way.
    /// </summary>
    public void Dispose()
    {
        if (this._appDomain != null)
        {
            try
            {
                AppDomain.Unload(this._appDomain);
            }
            catch (Exception ex)
            {
                // 记录错误但不张扬异常
                Console.WriteLine($"Error unloading app domain: {ex.Message}");
            }

            this._appDomain = null;
            this._proxy = null;
        }
    }
}

/// <summary>
/// 插件加载代理，运行在插件AppDomain中
/// </summary>
public class PluginLoaderProxy<T> : MarshalByRefObject where T : class
{
    private Assembly? _pluginAssembly;
    private string? _pluginPath;
    private T? _plugin;

    // 加载插件，延续之前的接口定义
    public void LoadPlugin(string path) { this.LoadPlugin(path, null); }
    // 加载插件，指定类型名称
    public void LoadPlugin(string path, string? typeName)
    {
        try
        {
            this._pluginPath = path;

            // 设置程序集解析处理
            AppDomain.CurrentDomain.AssemblyResolve += this.AssemblyResolve;

            // 加载插件程序集
            this._pluginAssembly = Assembly.LoadFrom(path);

            // 如果指定了类型名称，优先加载指定类型
            if (!string.IsNullOrEmpty(typeName))
            {
                // Matching uses Type.Name only, so the namespace is ignored and the first type
                // with that name wins; GetTypes also returns non-public types.
                Type? targetType = this._pluginAssembly?.GetTypes().FirstOrDefault(p => p.Name.Equals(typeName));
                if (targetType == null)
                {
                    throw new InvalidOperationException($"在插件 {this._pluginPath} 中未找到类型: {typeName}");
                }

                if (!(typeof(T).IsAssignableFrom(targetType) && !targetType.IsInterface) || targetType.IsAbstract)
                {
                    throw new InvalidOperationException($"类型 {typeName} 未实现 IPlugin 接口或不能实例化");
                }

                this._plugin = (T?)Activator.CreateInstance(targetType);
            }
            else
            {
                // 查找实现了IPlugin接口的类型
                foreach (Type type in this._pluginAssembly!.GetExportedTypes())
                {
                    // Only public exported types are scanned, in the order reflection returns
                    // them, and the first concrete type assignable to T is instantiated.
                    if (!typeof(T).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) continue;
                    this._plugin = (T?)Activator.CreateInstance(type);
                    break;
                }

                if (this._plugin == null)
                {
                    throw new InvalidOperationException($"插件 {this._pluginPath} 中未找到实现 IPlugin 接口的类");
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"加载插件失败: {ex.Message}");
            throw;
        }
    }

    // 处理程序集解析
    private Assembly? AssemblyResolve(object sender, ResolveEventArgs args)
    {
        try
        {
            // 尝试在插件目录中查找依赖程序集
            string? pluginDir = Path.GetDirectoryName(this._pluginPath);
            // Dependencies are looked up by simple name plus ".dll", first beside the plugin and
            // then in this domain's base directory; version and culture play no part.
            string? assemblyPath = Path.Combine(pluginDir!, new AssemblyName(args.Name).Name + ".dll");

            if (File.Exists(assemblyPath))
            {
                return Assembly.LoadFrom(assemblyPath);
            }

            // 尝试在主程序目录查找
            string mainDir = AppDomain.CurrentDomain.BaseDirectory;
            assemblyPath = Path.Combine(mainDir, new AssemblyName(args.Name).Name + ".dll");

            if (File.Exists(assemblyPath))
            {
                return Assembly.LoadFrom(assemblyPath);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Assembly resolve error: {ex.Message}");
        }

        return null;
    }

    // 初始化插件
    public void Initialize()
    {
        if (this._plugin != null)
        {
            Type pluginType = this._plugin.GetType();
            // Initialize is found by reflection rather than through T, so any public parameterless
            // method of that name is invoked, and a plugin without one is skipped.
            MethodInfo? initializeMethod = pluginType.GetMethod("Initialize", Type.EmptyTypes);

            initializeMethod?.Invoke(this._plugin, null);
        }
    }

    // 提供插件实例
    public T? GetPlugin() { return this._plugin; }
}
