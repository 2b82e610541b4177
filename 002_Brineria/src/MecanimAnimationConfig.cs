/*
 * Config asset that lists the types allowed to head-track; when the list is unset, CanHeadtrack
 * allows every type.
 */
using System.Collections.Generic;
using Brineria.IO;

[ConfigPath("Resources/Settings/MecanimAnimationConfig")]
public class MecanimAnimationConfig : ConfigFile<MecanimAnimationConfig> {
	
    public List<string> allowHeadTracking;

	public bool CanHeadtrack(string type) {
		if(allowHeadTracking == null) {
            return true;
        }

        return allowHeadTracking.Contains(type);
    }
}
