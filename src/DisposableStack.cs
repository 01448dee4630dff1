using System;
using System.Collections.Generic;

namespace MMXSaveGameConverter
{
	/// <summary>
	/// Disposes all that was added, the last added first.
	/// </summary>
	internal sealed class DisposableStack : IDisposable
	{
		readonly Stack<IDisposable> _items = new Stack<IDisposable>();

		public T Add<T>(T item) where T : IDisposable
		{
			_items.Push(item);
			return item;
		}

		public void Dispose()
		{
			while (_items.Count > 0)
			{
				_items.Pop().Dispose();
			}
		}
	}
}
