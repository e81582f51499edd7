/*
 * Static service locator over one shared TinyIoC container. Init records the demo and unit-test
 * flags and registers the permission service when not unit testing. It then hands the container to
 * the caller's registrar. Resolve looks a type up in that container and falls back to Xamarin's
 * DependencyService, so Init should run before the first Resolve.
 */
using Xamarin.Forms;
using Nancy.TinyIoc;
using CaldaVex.Permisions;


namespace CaldaVex.Base
{
	public sealed class Injection
	{

		public static void Init(Injection.IInjectionRegistration registrar, bool useDemoServices)
		{
            UseDemoServices = useDemoServices;
            IsUnitTesting = registrar.IsUnitTesting;


            if (!IsUnitTesting)
            {
                _instance._container.Register<IPermissions, PermissionCore>();
            }

            registrar.Register(UseDemoServices, _instance._container);

        }

        public static bool UseDemoServices { get; private set; }
        public static bool IsUnitTesting { get; private set; }

        /// <summary>
        /// Exceptions from either lookup are swallowed. When neither lookup yields an instance the
        /// result is null, so callers must check for it.
        /// </summary>
        public static T Resolve<T>() where T: class, IInjection
		{

			T inst = default(T);

			ExceptionCore.SwallowAnyException(() =>
			{
				inst = _instance._container.Resolve<T>();
			});

            if (inst == null)
			{
                ExceptionCore.SwallowAnyException(() =>
				{
					inst = Xamarin.Forms.DependencyService.Get<T>();
				});

			}
			return inst;
		}
		public Injection() { }
		private TinyIoCContainer _container = new TinyIoCContainer();
		private static Injection _instance { get; } = new Injection();

		public interface IInjectionRegistration
		{
			void Register(bool useDemoServices, TinyIoCContainer container);
            bool IsUnitTesting { get; }
        }

		/// <summary>
		/// Mock registrars report IsUnitTesting as true, so Init skips the PermissionCore
		/// registration and leaves any IPermissions registration to RegisterMock; useDemoServices
		/// is ignored.
		/// </summary>
		public abstract class InjectionRegistrationMockAbs : IInjectionRegistration
		{
			protected abstract void RegisterMock(TinyIoCContainer container);

            public bool IsUnitTesting => true;

			public void Register(bool useDemoServices, TinyIoCContainer container)
			{
				RegisterMock(container);
			}
		}

		public abstract class InjectionRegistrationWebAbs: IInjectionRegistration
        {
           public abstract void Register(bool useDemoServices, TinyIoCContainer container);

            public bool IsUnitTesting => false;
        }
    }
}
