/*
 * Reads an embedded manifest resource from an assembly loaded by name and returns its text,
 * decoded as UTF-8.
 */
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Common.Utils
{
    public class EmbeddedUtil
    {
        /// <summary>
        /// 获取程序集中的 json文件
        /// </summary>
        /// <param name="namespace">命名空间</param>
        /// <param name="path">资源文件的路径</param>
        /// <returns></returns>
        public static async Task<string> GetFileJson(string @namespace, string path)
        {
            //读取ManifestResource资源,资源文件需要设置为“嵌入的资源”，命名空间为"Assembly的命名空间.资源文件地址"，资源共享：含copy目录
            var assembly = Assembly.Load(@namespace);
            // The namespace argument is passed to Assembly.Load as an assembly name. path must be
            // the full manifest resource name, and the lookup is case-sensitive.
            using (var stream = assembly.GetManifestResourceStream(path)) //Json文件位置
            {
                // A missing resource returns null rather than throwing, while an assembly that
                // cannot be loaded throws from Assembly.Load.
                if (null == stream) return null;
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return await reader.ReadToEndAsync();
                }
            }
        }
    }
}
