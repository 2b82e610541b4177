/*
 * Static presets that configure a CameraPointViewByLiveBounds to follow a person or a building,
 * creating the view when the reference passed in is null. The person preset reads collider bounds
 * live on each evaluation. The building preset resets the view and uses fixed bounds, adding
 * margins either for a UI camera zone or for a tutorial.
 */
using BRARIMEX;
using UnityEngine;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using Brineria.Game.AI;
using Brineria.Game.UI;

namespace Brineria 
{
	public class CameraViewPresets
	{
		public static void SetupPeopleFollow(ref CameraPointViewByLiveBounds followView, PeopleView view)
		{
			if (followView == null)
				followView = new CameraPointViewByLiveBounds();

			followView.SaveY = true;
			// Assigning ZoneName also turns normal UI zone mode off.
			followView.ZoneName = UIZoneType.ProfFocus;
			followView.SetMaxTime(0.5f);
			followView.SetMaxVelocity(CameraPointViewConstraintType.Point, 300);


			// Bounds are re-read on each evaluation; empty bounds are returned when the person
			// view or its transform is gone.
			followView.bounds.UseFunction(()=>
				{
					if (view == null)
						return new Bounds();
					
					var trn = view.transform;
					if (trn == null)
						return new Bounds();

					return trn.GetColliderBounds(includeInactive:false, excludeTrigger: true);
				}
			);
		}

		public static void SetupBuildingFollow(ref CameraPointViewByLiveBounds followView, UIConstructionFocus view, bool isTutorial, bool hasCameraZone)
		{
			if (followView == null)
				followView = new CameraPointViewByLiveBounds();

			var bounds = view.GetBoundsForFollow();

			// Only this preset resets, so earlier settings on a reused view are discarded here but
			// kept by the person preset.
			followView.Reset();
			followView.SaveY = true;
			followView.Enabled = true;
			followView.UseZoneUI = false;
			followView.Direction = null;
			followView.SetMaxTime(0.5f);
			followView.SetMaxVelocity(CameraPointViewConstraintType.Point, 300);
			followView.bounds.UseConstant(bounds);

			if (hasCameraZone)
			{
				followView.SetMinMaxSize(0.9f, 1f);
				followView.ForceZoneUI = true;
			}
			else if (isTutorial)
			{
				// Compares squared horizontal and vertical extents. NaN is never greater than
				// zero, so only the 0.15 component acts as a margin. Extents (4,2,3) give 25 > 4,
				// so only the vertical margin applies.
				var p1 = bounds.extents.x * bounds.extents.x + bounds.extents.z * bounds.extents.z;
				var p2 = bounds.extents.y* bounds.extents.y;

				followView.MinSize = (p1 > p2) ? new Vector2(float.NaN, 0.15f) : new Vector2(0.15f, float.NaN);
			}
		}
	}
}
