/*
 * Generates a container-registration source for each partial class whose base chain reaches
 * PluginEntryBase. One pipeline keeps partial classes with a base list that derive from that type.
 * A second pipeline reduces every class marked with AutoRegisterAttribute to its services, named
 * registrations, lifetime and self flag. The two collected arrays are combined, so
 * RegistrationEmitter builds every module's output from the full registration list of the
 * compilation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRAVANIA.Analyzers.Generators.Emitters;
using BRAVANIA.Analyzers.Generators.Models;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace BRAVANIA.Analyzers.Generators;

/// <summary>
/// 自动注册生成器。为每个 partial 的 PluginEntryBase 子类生成 ConfigureContainer，
/// 把带 [AutoRegister] 的类按 [Singleton]/[Transient]/[Named] 声明注册进容器，最后调用 ConfigureManual。
/// </summary>
[Generator(LanguageNames.CSharp)]
public sealed class AutoRegistrationGenerator : IIncrementalGenerator
{
    /// <summary>
    /// Each base type is compared through ToDisplayString, which gives the namespace-qualified name
    /// without a global:: prefix, so this string must keep that form.
    /// </summary>
    private const string PluginEntryBaseFqn = "BRAVANIA.Plugin.SDK.PluginEntryBase";
    /// <summary>
    /// Builds the AutoRegisterAttribute metadata name, and is also the exact namespace an attribute
    /// class must have for ExtractRegistration to read it.
    /// </summary>
    private const string RegistrationNamespace = "BRAVANIA.Plugin.SDK.Registration";

    public void Initialize(IncrementalGeneratorInitializationContext context)
    {
        // 仅 partial 类才能接收生成的 ConfigureContainer，非 partial 的模块在语法过滤阶段即被排除
        var modules = context.SyntaxProvider.CreateSyntaxProvider(
                static (node, _) => node is ClassDeclarationSyntax { BaseList: not null } classDecl
                    && classDecl.Modifiers.Any(SyntaxKind.PartialKeyword),
                static (ctx, ct) => ExtractModule(ctx, ct))
            .Where(static module => module is not null)
            .Collect();

        // The predicate accepts only ClassDeclarationSyntax, so a record carrying the attribute is
        // not picked up, because records parse to RecordDeclarationSyntax.
        var registrations = context.SyntaxProvider.ForAttributeWithMetadataName(
                RegistrationNamespace + ".AutoRegisterAttribute",
                static (node, _) => node is ClassDeclarationSyntax,
                static (ctx, _) => ExtractRegistration((INamedTypeSymbol)ctx.TargetSymbol))
            .Collect();

        context.RegisterSourceOutput(modules.Combine(registrations), static (ctx, pair) =>
        {
            // 同一模块的多个 partial 声明只生成一次
            foreach (var module in pair.Left.Distinct())
            {
                // TrimStart drops the leading dot for a module in the global namespace. Namespace
                // DemoMachinePlugin with class DemoPlugin gives
                // DemoMachinePlugin.DemoPlugin.AutoRegistration.g.cs, while an empty namespace
                // gives DemoPlugin.AutoRegistration.g.cs.
                ctx.AddSource($"{module!.Namespace}.{module.ClassName}.AutoRegistration.g.cs".TrimStart('.'), RegistrationEmitter.Emit(module, pair.Right));
            }
        });
    }

    private static ModuleInfo? ExtractModule(GeneratorSyntaxContext ctx, CancellationToken ct)
    {
        if (ctx.SemanticModel.GetDeclaredSymbol((ClassDeclarationSyntax)ctx.Node, ct) is not INamedTypeSymbol symbol)
            return null;

        // 类必须继承 PluginEntryBase（遍历基类链）
        var baseType = symbol.BaseType;
        // The walk starts at the direct base, so PluginEntryBase itself is never a module; it ends
        // with null after System.Object when no ancestor matches.
        while (baseType is not null && baseType.ToDisplayString() != PluginEntryBaseFqn)
            baseType = baseType.BaseType;
        if (baseType is null)
            return null;

        // Any accessibility other than public is emitted as internal; isPartial is fixed to true
        // because the syntax filter already required the partial modifier.
        return new ModuleInfo(
            className: symbol.Name,
            ns: symbol.ContainingNamespace.IsGlobalNamespace ? string.Empty : symbol.ContainingNamespace.ToDisplayString(),
            accessibility: symbol.DeclaredAccessibility == Accessibility.Public ? "public" : "internal",
            isPartial: true,
            isSealed: symbol.IsSealed);
    }

    /// <summary>
    /// [Singleton&lt;T&gt;]/[Transient&lt;T&gt;] 给出服务类型，[Named&lt;T&gt;(key)] 给出命名注册；
    /// 任一 Singleton 标注即单例，否则瞬态。非泛型 [Singleton]/[Transient]，或既无服务也无命名时注册为自身。
    /// </summary>
    private static RegistrationInfo ExtractRegistration(INamedTypeSymbol type)
    {
        var services = new List<string>();
        var named = new List<NamedRegistration>();
        var isSingleton = false;
        var asSelf = false;

        foreach (var attribute in type.GetAttributes())
        {
            var attributeClass = attribute.AttributeClass;
            if (attributeClass is null || attributeClass.ContainingNamespace.ToDisplayString() != RegistrationNamespace)
                continue;

            // For a generic attribute the first type argument is the service, so
            // Singleton<IFlowProjectTemplateProvider> yields that interface's qualified name; a
            // non-generic attribute yields null.
            var service = attributeClass.IsGenericType ? attributeClass.TypeArguments[0].ToDisplayString() : null;
            switch (attributeClass.Name)
            {
                case "SingletonAttribute":
                case "TransientAttribute":
                    // The lifetime is one flag for the whole type: [Transient<IA>] together with
                    // [Singleton<IB>] registers both services as singletons.
                    isSingleton |= attributeClass.Name == "SingletonAttribute";
                    if (service is null)
                        asSelf = true;
                    else
                        services.Add(service);
                    break;
                // Named counts only when it is generic and has exactly one string constructor
                // argument; any other form falls through and is dropped without a diagnostic.
                case "NamedAttribute" when service is not null
                    && attribute.ConstructorArguments.Length == 1
                    && attribute.ConstructorArguments[0].Value is string key:
                    named.Add(new NamedRegistration(service, key));
                    break;
            }
        }

        // Self-registration is the fallback, so an AutoRegister class with no service or named
        // attribute registers as itself. DemoMachine's two Singleton<T> attributes leave asSelf
        // false.
        asSelf |= services.Count == 0 && named.Count == 0;

        return new RegistrationInfo(
            fullyQualifiedTypeName: type.ToDisplayString(),
            typeName: type.Name,
            ns: type.ContainingNamespace.IsGlobalNamespace ? string.Empty : type.ContainingNamespace.ToDisplayString(),
            serviceInterfaces: services,
            namedRegistrations: named,
            lifetime: isSingleton ? Lifetime.Singleton : Lifetime.Transient,
            registerAsSelf: asSelf);
    }
}
