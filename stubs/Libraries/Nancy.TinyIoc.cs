// Stand-in for Nancy's TinyIoC (Nancy.TinyIoc.TinyIoCContainer): registrations by type, built through
// their greediest constructor whose parameters the container can resolve. As in TinyIoC,
// Register<TInterface, TImpl>() is a singleton unless AsMultiInstance() is chained, an unregistered
// concrete class is built anew on each Resolve, and an unregistered interface cannot be resolved.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nancy.TinyIoc
{
    /// <summary>
    /// TinyIoC has its own exception type for a failed resolve; this stub keeps that type but
    /// builds the message itself, with the reason in brackets, so any text matched against the
    /// message comes from this stub.
    /// </summary>
    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type, string reason = null, Exception inner = null)
            : base($"Unable to resolve type: {type.FullName}{(reason == null ? "" : " (" + reason + ")")}", inner) { }
    }

    public sealed class TinyIoCContainer
    {
        public sealed class RegisterOptions
        {
            readonly Registration _registration;
            internal RegisterOptions(Registration registration) => _registration = registration;

            public RegisterOptions AsSingleton() { Check(); _registration.Singleton = true; return this; }
            public RegisterOptions AsMultiInstance() { Check(); _registration.Singleton = false; _registration.Instance = null; return this; }

            /// <summary>
            /// When AsSingleton or AsMultiInstance is called on an instance registration, this stub
            /// throws InvalidOperationException, while TinyIoC throws TinyIoCRegistrationException.
            /// </summary>
            void Check()
            {
                if (_registration.Implementation == null)
                    throw new InvalidOperationException("An instance registration has a fixed lifetime.");
            }
        }

        internal sealed class Registration
        {
            public Type Implementation;   // null for an instance registration
            public bool Singleton;
            public object Instance;
        }

        readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        readonly object _gate = new object();

        RegisterOptions Add(Type registerType, Registration registration)
        {
            lock (_gate) _registrations[registerType] = registration;
            return new RegisterOptions(registration);
        }

        public RegisterOptions Register<TRegisterType, TRegisterImplementation>()
            where TRegisterType : class where TRegisterImplementation : class, TRegisterType
        {
            // This stub refuses an abstract implementation with InvalidOperationException, while
            // TinyIoC throws TinyIoCRegistrationTypeException.
            if (typeof(TRegisterImplementation).IsAbstract)
                throw new InvalidOperationException($"{typeof(TRegisterImplementation).FullName} is abstract and cannot be constructed.");
            return Add(typeof(TRegisterType), new Registration { Implementation = typeof(TRegisterImplementation), Singleton = true });
        }

        public RegisterOptions Register<TRegisterType>(TRegisterType instance) where TRegisterType : class
            => Add(typeof(TRegisterType), new Registration { Instance = instance ?? throw new ArgumentNullException(nameof(instance)), Singleton = true });

        public TResolveType Resolve<TResolveType>() where TResolveType : class
        {
            lock (_gate) return (TResolveType)Resolve(typeof(TResolveType), new HashSet<Type>());
        }

        object Resolve(Type type, HashSet<Type> building)
        {
            if (_registrations.TryGetValue(type, out var registration))
            {
                if (registration.Instance != null) return registration.Instance;
                var built = Construct(registration.Implementation, building);
                if (registration.Singleton) registration.Instance = built;
                return built;
            }
            // TinyIoC can build Func<T> factories and IEnumerable<T> for unregistered types. This
            // stub cannot: an interface such as IEnumerable<T> is refused here, and a Func<T>
            // fails further down because its constructor needs an IntPtr.
            if (type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string) || type.IsValueType)
                throw new TinyIoCResolutionException(type, "not registered");
            return Construct(type, building);
        }

        object Construct(Type type, HashSet<Type> building)
        {
            if (!building.Add(type)) throw new TinyIoCResolutionException(type, "circular dependency");
            try
            {
                var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).OrderByDescending(c => c.GetParameters().Length);
                Exception lastFailure = null;
                foreach (var constructor in constructors)
                {
                    object[] arguments;
                    try { arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, building)).ToArray(); }
                    catch (TinyIoCResolutionException ex) { lastFailure = ex; continue; }
                    try { return constructor.Invoke(arguments); }
                    catch (TargetInvocationException ex) { throw new TinyIoCResolutionException(type, "its constructor threw", ex.InnerException); }
                }
                throw new TinyIoCResolutionException(type, "no constructor whose parameters can be resolved", lastFailure);
            }
            finally { building.Remove(type); }
        }
    }
}
