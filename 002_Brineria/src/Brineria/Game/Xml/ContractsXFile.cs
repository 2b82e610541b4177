/*
 * Fills a list of ContractEntity from document.Root using ContractXml.Default. Saving is not
 * supported, and Save returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using Brineria.Game.Xml;
    using Brineria.Game;
    
    public class ContractsXFile : XFile {
		
		public List<ContractEntity> contracts;

		
		public ContractsXFile() {
		}
		
		public override bool Load() {
		    // The null check comes first here, but the outcome matches the other loaders: one
		    // list, emptied before each refill.
		    if (contracts == null) {
		        contracts = new List<ContractEntity>();
            }
            else {
		        contracts.Clear();
            }
            ContractXml.Default.ToObjects(document.Root, contracts);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
		
    }
}
