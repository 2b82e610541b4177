using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
	/// <summary>
	/// A named route parameter whose value comes from the request, a constant, another parameter,
	/// or a text template, depending on expressionType.
	/// </summary>
	public struct RouteAttribute
	{
		public RouteKey name;
		
		public object expression;
		
		public int expressionKey;
		
		public ExpressionType expressionType;
		
		public Type type;
		
		public RouteAttribute(string name, Type type = null)
		{
			this.name = name;
			// A null type defaults to string.
			this.type = type ?? typeof(string);
			this.expression = null;
			this.expressionKey = 0;
			this.expressionType = ExpressionType.Empty;
		}

		public RouteAttribute(string name, string expression)
		{
			this.name = name;
			this.type = typeof(string);
			this.expression = null;
			this.expressionKey = 0;
			this.expressionType = ExpressionType.Empty;
			
			SetExpression(expression);
		}

		public RouteAttribute(string name, string expression, Type type)
		{
			this.name = name;
			this.type = type;
			this.expression = null;
			this.expressionKey = 0;
			this.expressionType = ExpressionType.Empty;
			
			SetExpression(expression);
		}

		public void SetExpression(string value)
		{
			// Resetting first means a null or empty value leaves the attribute as Empty, reading
			// the parameter of its own name.
			expression = null;
			expressionKey = 0;
			expressionType = ExpressionType.Empty;

			int size = value != null ? value.Length : 0;
			if (size <= 0)
			{
				return;
			}
			
			using (DynamicArray<BRARIMEX.FormatEntry> entries = DynamicArray<BRARIMEX.FormatEntry>.Get())
			{
				PackFormat.Parse(value, entries);
				if (entries.size > 0)
				{
					// Several parsed entries are kept as a template; a single entry is a constant
					// or a reference to one parameter.
					if (entries.size > 1)
					{
						expression = entries.ToArray();
						expressionType = ExpressionType.Format;
					}
					else
					{
						BRARIMEX.FormatEntry entry = entries.array[0];
						expression = entry.value;
						if (entry.type == FormatEntryType.Parameter)
						{
							// The key is kept with the name so Ref can rebuild the same RouteKey.
							expressionKey = entry.key;
							expressionType = ExpressionType.Ref;
						}
						else
						{
							expressionType = ExpressionType.Constant;
						}
					}
				}
				else
				{
					// Text the parser yields no entries for is kept verbatim as a constant.
					expression = value;
					expressionType = ExpressionType.Constant;
				}
			}
		}

		public string Constant()
		{
			return expression as string;
		}

		public bool Ref(IRouteValues tokens, out PackValue value)
		{
			RouteKey attributeName = new RouteKey(expression as string, expressionKey); 
			return tokens.Get(attributeName, out value);
		}

		public string Format(IRouteValues tokens)
		{
			using (MemoryWriter memory = MemoryWriter.Get())
			{
				RouteUtility.Format(expression as BRARIMEX.FormatEntry[], tokens, memory);
				// Formatted results are lowercased, so templates never produce upper-case text.
				memory.ToLowerCase();
				return memory.AsText();
			}
		}

		public enum ExpressionType : byte
		{
			/// <summary>
			/// The route attribute must read a parameter of the same name from the incoming request.
			/// </summary>
			Empty,

			/// <summary>
			/// The route attribute must write a string to it's passed location.
			/// </summary>
			Constant,
			
			/// <summary>
			/// The route attribute must read a parameter of the provided one from the incoming request.
			/// </summary>
			Ref,
			
			/// <summary>
			/// The route attribute must format a text template with route attributes.
			/// </summary>
			Format
		}
	}
}
