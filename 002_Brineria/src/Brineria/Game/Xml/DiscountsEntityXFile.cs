/*
 * Fills a DynamicArray of DiscountEntity from document.Root using DiscountEntityXml.Default. Save
 * returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using Brineria.Game.Xml;
    using Brineria.Game;
    using BRARIMEX.Collections;
    
    public class DiscountsEntityXFile : XFile {
		
		public DynamicArray<DiscountEntity> discountEntities;

		
		public DiscountsEntityXFile() {
		}
		
		public override bool Load() {
		    // The array is created on the first Load and cleared on later ones, so the same
		    // DynamicArray instance is refilled rather than appended to.
		    if (discountEntities == null) {
		        discountEntities = new DynamicArray<DiscountEntity>();
            }
            else {
                discountEntities.Clear();
            }

    		DiscountEntityXml.Default.ToObjects(document.Root, discountEntities);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
