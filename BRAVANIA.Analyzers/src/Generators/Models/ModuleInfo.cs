/*
 * Immutable value models for a module class, a type's service registrations and its keyed
 * registrations. Each class sets its properties once in the constructor and implements IEquatable
 * with field comparisons, so two instances built from the same data compare equal.
 * RegistrationInfo holds lists of NamedRegistration and relies on that type's equality when
 * comparing them.
 */
using System.Collections.Generic;
using System.Linq;

namespace BRAVANIA.Analyzers.Generators.Models;

/// <summary>
/// Describes a class by name, namespace and modifiers; Accessibility is kept as text, not as an
/// enum value.
/// </summary>
internal sealed class ModuleInfo : System.IEquatable<ModuleInfo>
{
    public string ClassName { get; }
    public string Namespace { get; }
    public string Accessibility { get; }
    public bool IsPartial { get; }
    public bool IsSealed { get; }

    public ModuleInfo(string className, string ns, string accessibility, bool isPartial, bool isSealed)
    {
        ClassName = className;
        Namespace = ns;
        Accessibility = accessibility;
        IsPartial = isPartial;
        IsSealed = isSealed;
    }

    /// <summary>
    /// Equality checks every field, so a change to accessibility, partial or sealed alone makes the
    /// generator emit the module again.
    /// </summary>
    public bool Equals(ModuleInfo other)
    {
        if (other is null) return false;
        return ClassName == other.ClassName && Namespace == other.Namespace
            && Accessibility == other.Accessibility && IsPartial == other.IsPartial && IsSealed == other.IsSealed;
    }

    /// <summary>
    /// An argument that is not a ModuleInfo casts to null, which the typed Equals answers with
    /// false.
    /// </summary>
    public override bool Equals(object obj) => Equals(obj as ModuleInfo);

    /// <summary>
    /// Hash uses name and namespace only, so instances that compare equal always hash alike.
    /// </summary>
    public override int GetHashCode() => (Namespace + "." + ClassName).GetHashCode();
}

/// <summary>
/// TypeName and Namespace take no part in Equals, so two instances that differ only there compare
/// equal.
/// </summary>
internal sealed class RegistrationInfo : System.IEquatable<RegistrationInfo>
{
    public string FullyQualifiedTypeName { get; }
    public string TypeName { get; }
    public string Namespace { get; }
    /// <summary>
    /// SequenceEqual compares element by element, so ["IA","IB"] and ["IB","IA"] compare unequal.
    /// </summary>
    public IReadOnlyList<string> ServiceInterfaces { get; }
    /// <summary>
    /// Compared through NamedRegistration.Equals per element, so separate instances holding the
    /// same interface and key pairs in the same order count as equal.
    /// </summary>
    public IReadOnlyList<NamedRegistration> NamedRegistrations { get; }
    public Lifetime Lifetime { get; }
    public bool RegisterAsSelf { get; }

    public RegistrationInfo(
        string fullyQualifiedTypeName,
        string typeName,
        string ns,
        IReadOnlyList<string> serviceInterfaces,
        IReadOnlyList<NamedRegistration> namedRegistrations,
        Lifetime lifetime,
        bool registerAsSelf)
    {
        FullyQualifiedTypeName = fullyQualifiedTypeName;
        TypeName = typeName;
        Namespace = ns;
        ServiceInterfaces = serviceInterfaces;
        NamedRegistrations = namedRegistrations;
        Lifetime = lifetime;
        RegisterAsSelf = registerAsSelf;
    }

    /// <summary>
    /// Equality covers the type and everything it is registered with, so a change to interfaces,
    /// names, lifetime or AsSelf alone makes the generator emit the registrations again.
    /// </summary>
    public bool Equals(RegistrationInfo other)
    {
        if (other is null) return false;
        return FullyQualifiedTypeName == other.FullyQualifiedTypeName
            && Lifetime == other.Lifetime && RegisterAsSelf == other.RegisterAsSelf
            && ServiceInterfaces.SequenceEqual(other.ServiceInterfaces)
            && NamedRegistrations.SequenceEqual(other.NamedRegistrations);
    }

    public override bool Equals(object obj) => Equals(obj as RegistrationInfo);

    /// <summary>
    /// Hashing only the full name stays consistent with Equals, since every equal pair shares that
    /// name.
    /// </summary>
    public override int GetHashCode() => FullyQualifiedTypeName.GetHashCode();
}

/// <summary>
/// Pairs a service interface's full name with a key; both strings decide equality.
/// </summary>
internal sealed class NamedRegistration : System.IEquatable<NamedRegistration>
{
    public string ServiceInterfaceFqn { get; }
    public string Key { get; }

    public NamedRegistration(string serviceInterfaceFqn, string key)
    {
        ServiceInterfaceFqn = serviceInterfaceFqn;
        Key = key;
    }

    public bool Equals(NamedRegistration other)
    {
        if (other is null) return false;
        return ServiceInterfaceFqn == other.ServiceInterfaceFqn && Key == other.Key;
    }

    public override bool Equals(object obj) => Equals(obj as NamedRegistration);

    /// <summary>
    /// Equal instances have equal strings, so the XOR of their hashes matches too.
    /// </summary>
    public override int GetHashCode() => ServiceInterfaceFqn.GetHashCode() ^ Key.GetHashCode();
}
