/*
 * Starts EventBinding chains on an IContext, narrowed by type, by name or by both. The To
 * overloads finish a chain by turning an action or a typed command into a command through
 * EventVariant.Get.
 */
using System;
using BRARIMEX.ServiceLocation.Syntax;

namespace Brineria.MVCS
{
	public static class MvcsExtensions
	{
		public static IEventBindingByNameSyntax BindEvent(this IContext instance)
		{
			return new EventBinding(instance);
		}

		/// <summary>
		/// Returns after OfType, leaving the name unset.
		/// </summary>
		public static IEventBindingToSyntax BindEvent<TEvent>(this IContext instance)
		{
			return new EventBinding(instance).OfType(typeof(TEvent));
		}

		public static IBindingToSyntax BindEvent<TEvent>(this IContext instance, string eventName)
		{
			return new EventBinding(instance).ByName(eventName).OfType(typeof(TEvent));
		}

		/// <summary>
		/// Only identity.name is used; TEvent supplies the type.
		/// </summary>
		public static IBindingToSyntax BindEvent<TEvent>(this IContext instance, EventID identity)
		{
			return new EventBinding(instance).ByName(identity.name).OfType(typeof(TEvent));
		}

		/// <summary>
		/// To applies OfType(typeof(TEvent)) itself, so the receiver's type decides the bound event
		/// type.
		/// </summary>
		public static IBindingDispose To<TEvent>(this IEventBindingOfTypeSyntax syntax, Action<TEvent> action)
		{
			return syntax.OfType(typeof(TEvent)).ToCommand(EventVariant.Get(action));
		}

		public static IBindingDispose To<TEvent>(this IEventBindingOfTypeSyntax syntax, Action<TEvent, IEvent> action)
		{
			return syntax.OfType(typeof(TEvent)).ToCommand(EventVariant.Get(action));
		}

		public static IBindingDispose To<TEvent>(this IEventBindingOfTypeSyntax syntax, IEventCommand<TEvent> eventCommand)
		{
			return syntax.OfType(typeof(TEvent)).ToCommand(EventVariant.Get(eventCommand));
		}
	}
}
