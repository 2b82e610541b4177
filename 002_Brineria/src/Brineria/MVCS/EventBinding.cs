/*
 * Binds one event to a single subscriber through a fluent chain: ByEvent, OfType and ByName set
 * the event identity first, then one To... method stores the subscriber and registers the binding
 * with the context, after which the identity can no longer change. The subscriber is either a
 * plain object or an IProvider that creates it on demand; two flags in objectState record which it
 * is and whether the result is kept. Each Execute resolves the subscriber, wraps it in an
 * EventSubscriber and passes the event to it, and disposing the binding removes it from the
 * context under its ID.
 */
using System;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.ServiceLocation.Syntax;
using BRARIMEX.ServiceLocation.Activation;
using BRARIMEX.ServiceLocation.Activation.Providers;


namespace Brineria.MVCS
{
    public class EventBinding : TinyDisposableObject, IEventCommand, IEventBindingToSyntax, IEventBindingByNameSyntax, IEventBindingOfTypeSyntax, IBindingScopeSyntax
    {
        protected      EventID      identity;
        protected      object       subscriber;

        public readonly IContext    context;
        public          Func<object, object>    transform;


        public EventBinding(IContext context)
        {
            this.context = context;
        }


        /// <summary>
        /// Bit positions in objectState: PROVIDER_BIT is set while subscriber is an IProvider, and
        /// SINGLETON_BIT once ToConstant or AsSingleton asks for one shared instance.
        /// </summary>
        protected readonly static int PROVIDER_BIT  = 6;
        protected readonly static int SINGLETON_BIT = 7;
        

        public EventID ID
        {
            get { return identity; }
        }

        public Type Type
        {
            get
            {
                // For a provider the declared type is reported, so Type is known before anything
                // is resolved; with no subscriber yet it is null.
                if (objectState.GetUnsafe(PROVIDER_BIT))
                {
                    return (subscriber as IProvider).Type;
                }
                return subscriber != null ? subscriber.GetType() : null;
            }
        }


        public void Execute(IEvent e)
        {
            new EventSubscriber(Resolve()).Execute(e);
        }

        protected object Resolve()
        {
            if (!objectState.GetUnsafe(PROVIDER_BIT)) return subscriber;
            var provider = subscriber as IProvider;

            // Singleton path: the context is asked first for an existing service of the provider's
            // type, and only when none exists is the provider run; the new object is then bound as
            // a constant so later lookups share it.
            if (objectState.GetUnsafe(SINGLETON_BIT))
            {
                var type = provider.Type;
                subscriber = type != null ? context.GetService(type) : null;
                if (subscriber == null)
                {
                    subscriber = provider.Resolve(context);
                    if (subscriber == null) throw new InvalidProgramException("Provider returns null!");
                    if (type != null) context.Bind(type).ToConstant(subscriber);
                }

                if (transform != null) subscriber = transform(subscriber);
                // Once the stored subscriber is no longer a provider, later calls return it at the
                // top of Resolve without running the transform again.
                objectState[PROVIDER_BIT] = subscriber is IProvider;

                return subscriber;
            }
            else
            {
                // Without the singleton flag every call builds a fresh object and nothing is
                // stored.
                var result = provider.Resolve(context);
                if (transform != null) result = transform(result);
                return result;
            }
        }


        public IBindingScopeSyntax ToSelf()
        {
            if (identity.type == null) throw new InvalidProgramException("Event have to provide type to use .ToSelf binding!");
            return ToType(identity.type);
        }
        
        public IBindingScopeSyntax ToType(Type implementation)
        {
            // Every To... method allows only one subscriber per binding, so a second call throws.
            if (subscriber != null) throw new InvalidProgramException("You can't bind to multiply subscribers!");
            if (implementation == null) throw new ArgumentNullException("implementation");

            Subscribe(new FactoryProvider(implementation));
            return this;
        }

        public IBindingScopeSyntax ToConstant(object value)
        {
            if (subscriber != null) throw new InvalidProgramException("You can't bind to multiply subscribers!");

            objectState.SetUnsafe(SINGLETON_BIT);
            Subscribe(value);
            return this;
        }

        public IEventBindingToSyntax ByEvent(EventID eventID)
        {
            // The identity must be set before a To... call, since Subscribe submits the ID at that
            // moment and Dispose removes the binding by it.
            if (subscriber != null) throw new InvalidProgramException("You can't modify event info after subscription!");

            identity = eventID;
            return this;
        }

        public IEventBindingToSyntax OfType(Type type)
        {
            if (subscriber != null) throw new InvalidProgramException("You can't modify event info after subscription!");

            identity = identity.WithType(type);
            return this;
        }

        public IEventBindingOfTypeSyntax ByName(string name)
        {
            if (subscriber != null) throw new InvalidProgramException("You can't modify event info after subscription!");

            identity = identity.WithName(name);
            return this;
        }


        public IBindingWithSyntax WithName(string name)
        {
            throw new NotSupportedException();
        }

        public IBindingScopeSyntax ToFactory(Func<object> factory)
        {
            return ToAnyFactory(factory);
        }

        public IBindingScopeSyntax ToFactory(Func<IActivationContext, object> factory)
        {
            return ToAnyFactory(factory);
        }

        public IBindingDispose ToAction(Action action)
        {
            return ToConstant(action);
        }

        public IBindingDispose ToAction(Action<IEvent> action)
        {
            return ToConstant(action);
        }

        public IBindingDispose ToCommand(ICommand command)
        {
            return ToConstant(command);
        }

        public IBindingDispose ToCommand(IEventCommand command)
        {
            return ToConstant(command);
        }

        public IBindingWithSyntax AsSingleton()
        {
            // The flag is read on each Resolve, so calling this after a To... method still takes
            // effect.
            objectState.SetUnsafe(SINGLETON_BIT);
            return this;
        }


        protected IBindingScopeSyntax ToAnyFactory(System.Object factory)
        {
            if (subscriber != null) throw new InvalidProgramException("You can't bind to multiply subscribers!");
            if (factory == null) throw new ArgumentNullException("factory");

            // The FuncProvider gets a null type, so in singleton mode its result is neither looked
            // up nor bound in the context and is cached only in this binding.
            Subscribe(new FuncProvider(null, factory, context));
            return this;
        }

        protected void Subscribe(System.Object value)
        {
            if (subscriber != null) throw new InvalidProgramException("You can't bind to multiply subscribers!");

            subscriber = value;
            objectState[PROVIDER_BIT] = value is IProvider;

            var subscribeInfo = new EventSubscribeInfo
            {
                eventID = ID
            };
            context.Submit(subscribeInfo, this);
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                /// remove command from event bus when binding is disposed
                context.Remove(ID, this);
            }
        }
    }
}
