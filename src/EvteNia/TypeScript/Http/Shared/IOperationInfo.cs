/*
 * Describes one HTTP operation: its route, method, parameters and summary text.
 */
using OperationGrouping;

namespace EvteNia.TypeScript.Http.Shared
{
	public interface IOperationInfo
	{
		string Route { get; }
		OperationParameters Parameters { get; }
		string Method { get; }
		string Summary { get; }
	}
}
