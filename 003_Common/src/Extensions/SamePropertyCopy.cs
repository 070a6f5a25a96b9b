/*
 * Copies values between two objects' public instance properties that share a name and an exact
 * type. It uses a compiled expression-tree delegate that is cached per pair of generic type
 * arguments. CopyFrom checks both arguments for null, then fetches or builds the delegate and runs
 * it. Reflection happens only in BuildCopier, so later calls for the same pair cost one delegate
 * call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Common.Extensions;

/// <summary>
/// 同名属性复制方法
/// </summary>
public static class SamePropertyCopy
{
    // ===================== 静态缓存（线程安全） =====================
    private static readonly ConcurrentDictionary<(Type SourceType, Type TargetType), Action<object, object>> CopyCache = new ConcurrentDictionary<(Type, Type), Action<object, object>>(); // 核心入口：同名属性复制

    /// <summary>
    /// Direction: for a.CopyFrom(b), each matching property is read from b and written into a, so
    /// the argument named target is the one that is read.
    /// </summary>
    public static void CopyFrom<TSource, TTarget>(
        this TSource source,
        TTarget target)
        where TSource : class
        where TTarget : class
    {
        // 空值校验
        if (source == null)
            throw new ArgumentNullException(nameof(source));
        if (target == null)
            throw new ArgumentNullException(nameof(target));

        // 构建类型缓存Key（源类型+目标类型）
        var cacheKey = (typeof(TSource), typeof(TTarget));

        // 获取或创建复制委托（缓存未命中则新建）
        Action<object, object> copyAction = CopyCache.GetOrAdd(cacheKey, types => BuildCopier(types));

        // 执行复制
        copyAction(source, target);
    }

    // ===================== 构建复制委托 =====================
    private static Action<object, object> BuildCopier(
        (Type SourceType, Type TargetType) types)
    {
        var (sourceType, targetType) = types;

        // 声明委托参数（统一为object类型）
        ParameterExpression sourceParam = Expression.Parameter(typeof(object), "src");
        ParameterExpression targetParam = Expression.Parameter(typeof(object), "tgt");

        // 强制类型转换
        ParameterExpression typedSource = Expression.Variable(sourceType, "s");
        ParameterExpression typedTarget = Expression.Variable(targetType, "t");

        var expressions = new List<Expression>
                          {
                              Expression.Assign(typedSource, Expression.Convert(sourceParam, sourceType)),
                              Expression.Assign(typedTarget, Expression.Convert(targetParam, targetType)),
                          };

        // 获取目标对象可读属性
        var targetProperties = targetType
                              .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                              .Where(p => p.CanRead);

        // 匹配源对象的同名可写属性
        foreach (PropertyInfo targetProp in targetProperties)
        {
            // A property counts only if the other type has a public instance property with that
            // name that is writable and of the identical type; no conversion is tried, so int to
            // long or int to int? is skipped.
            PropertyInfo? sourceProp = sourceType.GetProperty(targetProp.Name, BindingFlags.Public | BindingFlags.Instance);

            // 跳过无同名属性/源不可写/类型不匹配的属性
            if (sourceProp == null || !sourceProp.CanWrite || sourceProp.PropertyType != targetProp.PropertyType)
                continue;

            // 构建属性赋值表达式（注释解释目的：执行单个属性的赋值）
            BinaryExpression assignment = Expression.Assign(Expression.Property(typedSource, sourceProp), Expression.Property(typedTarget, targetProp));
            expressions.Add(assignment);
        }

        // 添加空表达式（注释解释目的：确保块表达式的结果类型为void）
        expressions.Add(Expression.Empty());

        // 组合为块表达式（注释解释目的：将多个赋值组合为单个可执行表达式）
        BlockExpression blockBody = Expression.Block(new[] { typedSource, typedTarget }, expressions);

        // 编译为可执行委托（注释解释目的：编译表达式树为可直接调用的方法）
        var lambda = Expression.Lambda<Action<object, object>>(blockBody, sourceParam, targetParam);
        return lambda.Compile();
    }
}
