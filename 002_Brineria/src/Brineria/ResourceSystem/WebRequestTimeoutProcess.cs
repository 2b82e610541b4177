/*
 * Cancels registered web requests that stay idle too long. Requests are registered with Submit and
 * polled on each Tick of the process that the singleton attaches to on first access of Main. A
 * request whose idle time reaches its timeout is unregistered and cancelled.
 */
using System.Collections.Generic;

using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public sealed class WebRequestTimeoutProcess : IProcess
	{
		public const int				DEFAULT_TIMEOUT	= 2000;

		static WebRequestTimeoutProcess	_main;

		ArraySize<IWebRequest>			_buffer;
		
		readonly HashSet<IWebRequest>	_registry;
		readonly object 				_sync 			= new object();
		
		WebRequestTimeoutProcess()
		{
			// Reference equality keeps each request instance tracked separately, whatever its
			// Equals does.
			_registry	= new HashSet<IWebRequest>(ReferenceEquality<IWebRequest>.Default);
		}
		
		public static WebRequestTimeoutProcess Main
		{
			get
			{
				if(_main != null)
					return _main;
				
				_main	= new WebRequestTimeoutProcess();
				Process.Main.AttachProcess(_main);
				
				return _main;
			}
		}

		public void Submit(IWebRequest instance)
		{
			lock(_sync)
				_registry.Add(instance);
		}
		
		public void Remove(IWebRequest instance)
		{
			lock(_sync)
				_registry.Remove(instance);
		}
		
		public void Tick()
		{
			// flush
			_buffer.size = 0;
			
			// queue
			lock(_sync)
				Arrays.AddRange(ref _buffer.array, ref _buffer.size, _registry);

			for(int i = 0; i < _buffer.size; i++)
			{
				var instance	= _buffer.array[i];
				
				// Clearing the slot keeps the buffer from holding requests until the next tick.
				_buffer.array[i] = null;
				
				if(instance == null)
					continue;
				
				int timeout		= instance.Timeout;
				var delta		= instance.IdleTime;
				
				// Zero means the 2000 ms default; an idle time of 2.5 s then gives 2500 ≥ 2000, so
				// the request is cancelled.
				if(timeout == 0)
					timeout		= DEFAULT_TIMEOUT;
				
				if(delta.TotalMilliseconds < timeout)
					continue; // no timeout
				
				// Unregistered before Cancel so it is not checked again.
				Remove(instance);
				instance.Cancel("Request rejected by timeout!");

			}
		}
	}
}
