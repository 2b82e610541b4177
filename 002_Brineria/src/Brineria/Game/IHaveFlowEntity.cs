/*
 * Gives read and write access to a type's flow entity.
 */
using Assets.Project.Game.Entity;

namespace Brineria.Game
{
	public interface IHaveFlowEntity
	{
		FlowEntity FlowEntity { get; set; }
	}
}
