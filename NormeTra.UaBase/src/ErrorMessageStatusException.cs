/*
 * Exception type carrying only a status code, passed to the base.
 */
namespace NormeTra.UaBase
{
	internal class ErrorMessageStatusException : StatusException
	{
		public ErrorMessageStatusException(StatusCode statusCode)
			: base(statusCode)
		{ }
	}
}
