/*
 * Applies an array of RouteAttribute entries to a route value buffer. WriteConstants writes only
 * Constant attributes. WriteAttributes resolves each kind against a source store: Empty copies the
 * same-named key, Constant writes its text, Ref reads another key and Format renders a template.
 * Unresolved or empty results are skipped.
 */
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
	public class RouteParameters
	{
		public readonly RouteAttribute[] attributes;

		public RouteParameters(RouteAttribute[] attributes)
		{
			this.attributes = attributes;
		}
		
		public bool HasAnyAttribute()
		{
			return attributes != null && attributes.Length > 0;
		}
		
		public void WriteConstants(IRouteValues buffer, bool overwrite)
		{
			if (attributes == null)
			{
				return;
			}
			
			PackValue value;
			foreach (RouteAttribute attribute in attributes)
			{
				RouteKey key = attribute.name;
				switch (attribute.expressionType)
				{
					case RouteAttribute.ExpressionType.Constant:
						value = attribute.Constant();
						break;
					
					default:
						continue;
				}
				
				if (value.IsEmpty)
				{
					continue;
				}

				// With overwrite false, a key already in the buffer keeps its value. For example,
				// if the buffer holds id=5 and a constant attribute id gives 7, id stays 5.
				if (overwrite || !buffer.Has(key))
				{
					buffer[key] = value;
				}
			}
		}

		public void WriteAttributes(IRouteValues buffer, IRouteValues source, bool overwrite)
		{
			if (attributes == null)
			{
				return;
			}
			
			PackValue value;
			foreach (RouteAttribute attribute in attributes)
			{
				RouteKey key = attribute.name;
				switch (attribute.expressionType)
				{
					case RouteAttribute.ExpressionType.Empty:
						if (!source.Get(key, out value))
						{
							continue;
						}
						break;
					
					case RouteAttribute.ExpressionType.Constant:
						value = attribute.Constant();
						break;
					
					case RouteAttribute.ExpressionType.Ref:
						if (!attribute.Ref(source, out value))
						{
							continue;
						}
						break;
					
					case RouteAttribute.ExpressionType.Format:
						value = attribute.Format(source);
						break;
					
					default:
						continue;
				}

				if (value.IsEmpty)
				{
					continue;
				}

				if (overwrite || !buffer.Has(key))
				{
					buffer[key] = value;
				}
			}
		}
	}
}
