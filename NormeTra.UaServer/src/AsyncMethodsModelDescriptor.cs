/*
 * Pairs an async method dispatcher with a path of absolute names as a model descriptor that never
 * reports itself as a notifier.
 */
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	internal class AsyncMethodsModelDescriptor : IAsyncMethodsModelDescriptor, IModelDescriptor
	{
		public IAsyncMethodDispatcher AsyncMethodDispatcher
		{
			get; private set;
		}
		public AbsoluteName[] Path
		{
			get; private set;
		}
		public bool IsNotifier
		{
			get
			{
				return false;
			}
		}

		public AsyncMethodsModelDescriptor(IAsyncMethodDispatcher dispatcher, AbsoluteName[] name)
		{
			AsyncMethodDispatcher = dispatcher;
			// The array reference is stored as given, so later changes by the caller show through
			// Path.
			Path = name;
		}
	}
} //namespace
