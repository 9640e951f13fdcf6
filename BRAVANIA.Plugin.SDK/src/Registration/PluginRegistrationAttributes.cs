/*
 * Marker attributes that a class can carry to request registration: auto-registration, singleton
 * or transient lifetime (optionally with a service type), and a keyed service name. They apply
 * only to classes and are not inherited by subclasses. All except AutoRegister may repeat, so one
 * class can declare several services.
 */
namespace BRAVANIA.Plugin.SDK.Registration;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class AutoRegisterAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class SingletonAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class SingletonAttribute<TService> : Attribute
    where TService : class
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class TransientAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class TransientAttribute<TService> : Attribute
    where TService : class
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class NamedAttribute<TService> : Attribute
    where TService : class
{
    public NamedAttribute(string key)
    {
        Key = key;
    }

    public string Key { get; }
}
