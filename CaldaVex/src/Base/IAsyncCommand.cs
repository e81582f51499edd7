/*
 * Declares async command contracts on top of ICommand, one without a parameter and one taking a
 * typed parameter.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace CaldaVex.Base
{
	public interface IAsyncCommand : ICommand
	{
		Task ExecuteAsync();
		bool CanExecute();
	}

	public interface IAsyncCommand<T> : ICommand
	{
		Task ExecuteAsync(T parameter);
		bool CanExecute(T parameter);
	}
}
