/*
 * Builds extra copies of UI vertex lists for text, shadow and outline effects, using one static
 * scratch array that every public method refills. Each public method copies the input vertices
 * into vArray, repeated as often as the effect needs, then moves, scales or recolors the copies in
 * place. It then wraps the filled part in a reused collection view and inserts it at the front of
 * a list, so the new vertices come before the originals. The array and view are shared statics, so
 * each result is consumed by InsertRange before the next call reuses them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using BRARIMEX.Collections;

namespace BRARIMEX
{
	public static class UIVertexTools
	{
		static UIVertex[] vArray;
		static Vector3 vPosition;
		static Color32 vColor;
		/// <summary>
		/// Reused view over vArray returned by UseVerts; its size, array and offset are reset on
		/// every call.
		/// </summary>
		static readonly ArrayCollection<UIVertex> vertsCollection = new ArrayCollection<UIVertex>();

		/// <summary>
		/// Copies verts once, scales and offsets the copy, and prepends it to vbo; verts itself is
		/// left unchanged.
		/// </summary>
		public static void FillTextVBO(List<UIVertex> verts, List<UIVertex> vbo, float unitsPerScale, Vector2 offset)
		{
			int vertsCount = verts.Count;
			int newSize = CopyToVertexArray(verts, 1);
			// An exact zero offset picks the overload that only scales.
			if(offset.x == 0 && offset.y == 0)
				ModifyText(0, vertsCount, unitsPerScale);
			else
				ModifyText(0, vertsCount, unitsPerScale, offset.x, offset.y);
			vbo.InsertRange(0, UseVerts(vArray, 0, newSize));
		}

		public static void ApplyOutline(List<UIVertex> verts, Color32 color, float offsetX, float offsetY, bool alpha)
		{
			int vertsCount = verts.Count;
			int newSize = CopyToVertexArray(verts, 4);

			ModifyShadow(0, vertsCount, color, offsetX, offsetY, alpha);
			// Four copies, one per diagonal: (+x,+y), (+x,-y), (-x,+y), (-x,-y). With 6 input
			// vertices, 24 moved vertices are prepended and verts grows to 30.
			ModifyShadow(1 * vertsCount, vertsCount, color, offsetX, -offsetY, alpha);
			ModifyShadow(2 * vertsCount, vertsCount, color, -offsetX, offsetY, alpha);
			ModifyShadow(3 * vertsCount, vertsCount, color, -offsetX, -offsetY, alpha);

			verts.InsertRange(0, UseVerts(vArray, 0, newSize));
		}

		public static void ApplyShadow(List<UIVertex> verts, Color32 color, float offsetX, float offsetY, bool alpha)
		{
			int newSize = CopyToVertexArray(verts, 1);
			ModifyShadow(0, verts.Count, color, offsetX, offsetY, alpha);
			verts.InsertRange(0, UseVerts(vArray, 0, newSize));
		}

		/// <summary>
		/// Copies verts into vArray, then repeats that block after itself; with 3 vertices and
		/// times 4 the copies land at 0, 3, 6 and 9 and 12 is returned. An empty list leaves vArray
		/// untouched and returns 0.
		/// </summary>
		static int CopyToVertexArray(ICollection<UIVertex> verts, int times)
		{
			int vertsCount = verts.Count;
			int newSize = vertsCount * times;
			if(newSize > 0)
			{
				ArrayTools.GrowPow2(ref vArray, 0, newSize);
				verts.CopyTo(vArray, 0);

				for(int i = 1; i < times; ++i)
					Array.Copy(vArray, 0, vArray, vertsCount * i, vertsCount);
			}
			return newSize;
		}

		static void ModifyShadow(int index, int count, Color32 color, float x, float y, bool alpha)
		{
			// With alpha, each vertex keeps its own alpha scaled by color.a/255: alpha 200 with
			// color.a 128 gives 200*0.502 = 100.4, truncated to 100. Without it, the whole color,
			// alpha included, is replaced. In both branches index serves as the loop counter.
			if(alpha)
			{
				float a = color.a / 255F;
				for(int i = index + count; index < i; ++index)
				{
					vPosition = vArray[index].position;
					vPosition.x += x;
					vPosition.y += y;

					vColor = vArray[index].color;
					vColor.r = color.r;
					vColor.g = color.g;
					vColor.b = color.b;
					vColor.a = (Byte)(vColor.a * a);
					vArray[index].color = vColor;

					vArray[index].position = vPosition;
				}
			}
			else
			{
				for(int i = index + count; index < i; ++index)
				{
					vPosition = vArray[index].position;
					vPosition.x += x;
					vPosition.y += y;
					vArray[index].color = color;
					vArray[index].position = vPosition;
				}
			}
		}

		static void ModifyText(int index, int count, float unitsPerScale)
		{
			// Scale exactly 1 leaves positions untouched.
			if(unitsPerScale == 1F)
				return;

			for(int i = index + count; index < i; ++index)
			{
				vPosition = vArray[index].position;
				vPosition.x *= unitsPerScale;
				vPosition.y *= unitsPerScale;
				vPosition.z *= unitsPerScale;
				vArray[index].position = vPosition;
			}
		}

		static void ModifyText(int index, int count, float unitsPerScale, float x, float y)
		{
			if(unitsPerScale == 1F)
			{
				for(int i = index + count; index < i; ++index)
				{
					vPosition = vArray[index].position;
					vPosition.x += x;
					vPosition.y += y;
					vArray[index].position = vPosition;
				}
			}
			else
			{
				for(int i = index + count; index < i; ++index)
				{
					vPosition = vArray[index].position;
					// The offset is added after scaling, and z is scaled but never offset: x 10,
					// scale 2 and offset 3 give 23.
					vPosition.x = vPosition.x * unitsPerScale + x;
					vPosition.y = vPosition.y * unitsPerScale + y;
					vPosition.z *= unitsPerScale;
					vArray[index].position = vPosition;
				}
			}
		}

		static ICollection<UIVertex> UseVerts(UIVertex[] array, int offset, int size)
		{
			vertsCollection.size = size;
			vertsCollection.array = array;
			vertsCollection.offset = offset;
			return vertsCollection;
		}
	}
}
