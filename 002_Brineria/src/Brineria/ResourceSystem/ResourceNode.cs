namespace Brineria.ResourceSystem
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using BRARIMEX.IO;

	/// <summary>
	/// A n-element tree node, helper for a <see cref="IRequireResources"/> class
	/// tracking resource dependencies directly or indirectly.
	/// </summary>
	/// <remarks>
	/// For a dependecny required, nest a new node by <see cref="CreateNode"/>,
	/// assign write directory, path or <see cref="AssetUri"/> of the dependecny if applied.
	/// The result is a tree with a leaf <see cref="object"/> refer as <see cref="creator"/>,
	/// give you the propose of each dependency.
	/// </remarks>
	public class ResourceNode
	{
		/// <summary>Moving cursor by <see cref="MoveNext"/>.</summary>
		public struct NodeEnumerator
		{
			/// <summary>Zero-based index to the <see cref="ResourceNode.nodes"/>.</summary>
			private int _index;

			/// <summary>Hold enumerated node.</summary>
			public readonly ResourceNode instance;

			/// <summary>Current node in enumerating.</summary>
			public ResourceNode now;

			/// <summary>Operational cursor type.</summary>
			public NodeEnumerator(ResourceNode instance)
			{
				this.now = null;
				this._index = -1;
				this.instance = instance;
			}
			/// <summary>Move to next child node.</summary>
			public bool MoveNext()
			{
				this.now = null;
				if (this.instance == null)
				{
					return false;
				}
				if (this.instance.nodes == null)
				{
					return false;
				}
				// The index is moved before the bound check, so after the end MoveNext keeps
				// returning false and now stays null.
				if ((this._index += 1) >= this.instance.nodes.size)
				{
					return false;
				}
				// Reads the backing array directly; the tree must not change during enumeration.
				this.now = this.instance.nodes.array[this._index];
				return true;
			}
		}

		/// <summary>Moving cursor by <see cref="MoveNext"/>.</summary>
		public struct LinkEnumerator
		{
			/// <summary>Zero-based index to the <see cref="ResourceNode.links"/>.</summary>
			private int _index;

			/// <summary>Hold enumerated node.</summary>
			public readonly ResourceNode instance;

			/// <summary>Current node in enumerating.</summary>
			public AssetUri now;

			/// <summary>Operational cursor type.</summary>
			public LinkEnumerator(ResourceNode instance)
			{
				this._index = -1;
				this.now = default(AssetUri);
				this.instance = instance;
			}
			/// <summary>Move to next link.</summary>
			public bool MoveNext()
			{
				// now is reset first, so after a false return it holds default(AssetUri).
				this.now = default(AssetUri);
				if (this.instance == null)
				{
					return false;
				}
				if (this.instance.links == null)
				{
					return false;
				}
				if ((this._index += 1) >= this.instance.links.size)
				{
					return false;
				}
				this.now = this.instance.links.array[this._index];
				return true;
			}
		}

		/// <summary>Parent node.</summary>
		protected ResourceNode parent;
		/// <summary>A array of AssetUri that you require directly.</summary>
		protected DynamicArray<AssetUri> links;
		/// <summary>A array of sub nodes providing dependency context for self.</summary>
		protected DynamicArray<ResourceNode> nodes;
		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceNode" /> class.
		/// </summary>
		private ResourceNode(object creator)
		{
			this.creator = creator;
		}

		/// <summary>
		/// Refer of the context this node providing.
		/// </summary>
		public readonly object creator;

		/// <summary>Factory method for a new node.</summary>
		public static ResourceNode Create(object creator)
		{
			return new ResourceNode(creator);
		}
		/// <summary>
		/// Factory method for a child node.
		/// </summary>
		public ResourceNode CreateNode(object owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			// The child keeps a parent link, but nothing in this class reads it back.
			var sub_node = new ResourceNode(owner) { parent = this };
			if(this.nodes != null)
			{
				this.nodes.Add(sub_node);
			}
			else
			{
				this.nodes = new DynamicArray<ResourceNode>() { sub_node };
			}
			return sub_node;
		}
		/// <summary>Write a special <paramref name="uri"/> as one of instance's direct dependency.</summary>
		public void WritePath(AssetUri uri)
		{
			// Empty URIs are dropped so they never appear in collected links.
			if (uri.IsEmpty)
			{
				return;
			}
			if (this.links == null)
			{
				this.links = new DynamicArray<AssetUri>();
			}
			this.links.Add(uri);
		}
		/// <summary>Write a special <paramref name="path"/> as one of instance's direct dependency.</summary>
		public void WritePath(String path)
		{
			if (String.IsNullOrEmpty(path))
			{
				return;
			}
			if (this.links == null)
			{
				this.links = new DynamicArray<AssetUri>();
			}
			// The path is parsed on every call; duplicate paths are kept in links and removed only
			// by a set buffer.
			this.links.Add(AssetUri.Parse(path));
		}
		/// <summary>
		/// Collect a link for the result of each tree traversal in <see cref="GetTreeLinks(ICollection{string})"/>.
		/// </summary>
		/// <remarks>
		/// Because this method traverse the node self, <b>only</b> a link of AssetUri exist in current node <see cref="links"/>
		/// were write into <paramref name="buffer"/>.
		/// <para>In compare, <see cref="GetTreeLinks(ICollection{string})"/> traversal all direct links
		/// from current node and each sub nodes tree, recursively.</para>
		/// </remarks>
		public int GetDirectLinks(ICollection<AssetUri> buffer)
		{
			if(this.links == null)
			{
				return 0;
			}
			// The return value is the growth of buffer, so links already in a set buffer are not
			// counted.
			var size = buffer.Count;
			for (var i = 0; i < this.links.size; i++)
			{
				buffer.Add(this.links.array[i]);
			}
			return buffer.Count - size;
		}

		/// <summary>
		/// Traversal current tree and collect all links
		/// to given <paramref name="buffer"/>.
		/// </summary>
		/// <returns>How much links be append in result.</returns>
		public int GetTreeLinks(ICollection<AssetUri> buffer)
		{
			var size = buffer.Count;

			if (this.links != null)
			{
				for (var i = 0; i < this.links.size; i++)
				{
					buffer.Add(this.links.array[i]);
				}
			}

			if (this.nodes != null)
			{
				for (var i = 0; i < this.nodes.size; i++)
				{
					// Recursion follows the tree depth; a deep tree costs one stack frame per
					// level.
					this.nodes[i].GetTreeLinks(buffer);
				}
			}
			return buffer.Count - size;
		}
		/// <summary>
		/// Traversal current tree and collect all links with string format <see cref="AssetUri.AsText"/>
		/// to given <paramref name="buffer"/>.
		/// </summary>
		/// <returns>How much links be append in result.</returns>
		public int GetTreeLinks(ICollection<string> buffer)
		{
			var size = buffer.Count;

			if (this.links != null)
			{
				for (var i = 0; i < this.links.size; i++)
				{
					buffer.Add(this.links.array[i].AsText());
				}
			}

			if (this.nodes != null)
			{
				for (var i = 0; i < this.nodes.size; i++)
				{
					this.nodes[i].GetTreeLinks(buffer);
				}
			}
			return buffer.Count - size;
		}
		/// <summary>
		/// Clear the <see cref="links" /> and <see cref="nodes" /> set.
		/// </summary>
		public void Clear()
		{
			// Only the lists are emptied; the creator stays and the child nodes are dropped, not
			// cleared one by one.
			if (this.links != null)
			{
				this.links.Clear();
			}
			if(this.nodes != null)
			{
				this.nodes.Clear();
			}
		}
		/// <summary>
		/// Allowing you to enumerate the child nodes.
		/// </summary>
		public ResourceNode.NodeEnumerator EnumerateNodes()
		{
			return new ResourceNode.NodeEnumerator(this);
		}
		/// <summary>
		/// Allowing you to enumerate the direct links.
		/// </summary>
		public ResourceNode.LinkEnumerator EnumerateLinks()
		{
			return new ResourceNode.LinkEnumerator(this);
		}
		/// <summary>
		/// <see cref="WriteTo(ITextWriter,int)"/> at 0 level.
		/// </summary>
		public void WriteTo(ITextWriter buffer)
		{
			this.WriteTo(buffer, 0);
		}
		/// <summary>
		/// Writes the tree as text.
		/// </summary>
		public override string ToString()
		{
			using(var text = MemoryWriter.Get())
			{
				this.WriteTo(text, 0);
				return text.AsText();
			}
		}

		/// <summary>
		/// Output <see cref="AssetUri"/>s list.
		/// </summary>
		protected void WriteTo(ITextWriter writer, int level)
		{
			// Each level indents by one space, e.g. a link under a child of the root is written
			// after two spaces.
			writer.Write(' ', level);
			// A string creator is printed as is; any other creator prints its type name, and a
			// null creator throws here.
			writer.Write(this.creator is String ? (String)this.creator : this.creator.GetType().Name);
			writer.Write(':');
			writer.WriteLine();

			if (this.links != null)
			{
				for (var i = 0; i < this.links.size; i++)
				{
					writer.Write(' ', level + 1);
					this.links.array[i].WriteTo(writer);
					writer.WriteLine();
				}
			}

			if (this.nodes != null)
			{
				for (var i = 0; i < this.nodes.size; i++)
				{
					this.nodes.array[i].WriteTo(writer, level + 1);
				}
			}
		}
	}
}
