/*
 * Tracks which camera inputs are blocked. A main flag set is assigned directly, and a list holds
 * temporary blocks: each is added when a Temporary ticket is created and removed when it is
 * disposed. Queries combine both sources, and while Invalidate is above zero every query reports
 * no block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;
using Logger = UnityEngine.Debug;

[Serializable]
public struct CameraViewRestrictions
{
	public static readonly CameraViewRestrictions Default = new CameraViewRestrictions
	{
		minDistanceToTerrain = 20,
		maxY = 100,
	};

	public float minDistanceToTerrain;
	public float maxY;
}

public sealed class CameraBlocker
{
	public sealed class Temporary : BRARIMEX.DisposableObject
	{
		CameraBlocker _blocker;
		public readonly CameraBlockFlags blockType;

		public Temporary(CameraBlocker blocker, CameraBlockFlags blockType)
		{
			_blocker = blocker;
			this.blockType = blockType;
			_blocker.AcquireBlock(blockType);
		}

		/// <summary>
		/// Release runs in finally, so the block is removed even if base disposal throws; that
		/// error is logged, not rethrown.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try { base.Dispose(disposing); }
			catch (Exception error) { Debug.LogException(error); }
			finally
			{
				_blocker.ReleaseBlock(blockType);
				_blocker = null;
			}
		}
	}

	CameraBlockFlags _mainBlock;
	List<CameraBlockFlags> _blocks;
	/// <summary>
	/// A counter rather than a flag; the setter ignores negative values.
	/// </summary>
	int _invalidate;

	public int Invalidate
	{
		get => _invalidate;
		set
		{
			if (value >= 0) _invalidate = value;
		}
	}

	public CameraBlockFlags MainBlock
	{
		get => _mainBlock;
		set => _mainBlock = value;
	}

	/// <summary>
	/// The main block and successive temporary blocks are OR-ed together, so several sources can
	/// jointly satisfy a query: a main block A plus a ticket for B satisfies a request for A|B.
	/// </summary>
	public bool HasBlock(CameraBlockFlags blockType)
	{
		if (_invalidate > 0) return false;

		if (_mainBlock.HasFlags(blockType)) return true;
		if (_blocks != null && _blocks.Count > 0)
		{
			var cb = _mainBlock;
			foreach (var block in _blocks)
			{
				cb |= block;
				if (cb.HasFlags(blockType)) return true;
			}
		}

		return false;
	}

	public bool HasAnyBlock()
	{
		if (_invalidate > 0) return false;

		if (_mainBlock != CameraBlockFlags.None) return true;
		if (_blocks != null)
		{
			if (_blocks.Exists(x => x != CameraBlockFlags.None)) return true;
		}
		return false;
	}

	public void SetBlock(bool block) => MainBlock = block ? CameraBlockFlags.All : CameraBlockFlags.None;
	public void SetBlock(CameraBlockFlags block, bool isActive)
	{
		MainBlock = MainBlock.SetActive(block, isActive);
	}

	/// <summary>
	/// Returns null for None, so callers must tolerate a null ticket, which a using statement does.
	/// </summary>
	public Temporary Ticket(CameraBlockFlags blockType) =>
		blockType == CameraBlockFlags.None ? null : new Temporary(this, blockType);

	void AcquireBlock(CameraBlockFlags blockType)
	{
		if (_blocks == null) _blocks = new List<CameraBlockFlags>();
		_blocks.Add(blockType);

		ViewBlock($"+ {this}");
	}

	void ReleaseBlock(CameraBlockFlags blockType)
	{
		// List.Remove drops only the first equal entry, so two tickets with the same flags keep
		// the block until both are disposed.
		if (_blocks != null) _blocks.Remove(blockType);

		ViewBlock($"- {this}");
	}

	/// <summary>
	/// Calls to this method, including building the message, are compiled away unless
	/// VIEW_CAMERA_BLOCKS is defined.
	/// </summary>
	[Conditional("VIEW_CAMERA_BLOCKS")]
	static void ViewBlock(string text) => Debug.Log(text);
}

public static class CameraBlockFlagsExtensions
{
	public static CameraBlockFlags SetActive(this CameraBlockFlags value, CameraBlockFlags flags, bool state) =>
		state ? SetFlags(value, flags) : ClearFlags(value, flags);

	public static CameraBlockFlags SetFlags(this CameraBlockFlags value, CameraBlockFlags flags) => value | flags;
	public static CameraBlockFlags ClearFlags(this CameraBlockFlags value, CameraBlockFlags flags) => value & ~flags;
	/// <summary>
	/// True only when every requested flag is present, so asking for None is always true.
	/// </summary>
	public static bool HasFlags(this CameraBlockFlags value, CameraBlockFlags flags) => (value & flags) == flags;
}
