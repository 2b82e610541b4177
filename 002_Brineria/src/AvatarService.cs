/*
 * Fetches player avatar textures over the web and hands each one to a caller's callback.
 * GetContractCreatorAvatar finds a profile for a contract's creator: the attached creator first,
 * else the active player or the viewed player whose ID matches. Failing that, it passes the
 * creator ID string as the key. A profile with a facebookID requests the Facebook graph picture,
 * and every path also requests a Gravatar URL built from an email or player ID. Downloads run as
 * coroutines on UnityService.Default, and finished textures go into a static cache of weak
 * references keyed by that string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gravarat;
using Brineria;
using Brineria.Game;
using BRARIMEX;
using UnityEngine;

public class AvatarService
{
    #region Fields

    /// <summary>
    /// Created on the first successful download. Weak references let textures be collected, so a
    /// key can map to a null Target.
    /// </summary>
    protected static Dictionary<string, BRARIMEXWeakReference<Texture2D>>    iconsByEmail;
    /// <summary>
    /// One builder shared by every request; its Email is overwritten just before each GetURL call.
    /// </summary>
    protected static GravatarUrlBuilder                                 urlBuilder;

    #endregion
    #region Methods

    public static void GetContractCreatorAvatar (PlayerContract contract,Action<Texture2D> callback)
	{
		Player player = GameService.Active.Player;
		Player guest = GameService.Active.View.ActiveView.Player;
		PlayerProfile profile=null;

		if ( contract.Creator != null)
		{
			profile = contract.Creator.Profile;
		}
		else
		{
			if (player.HasSameID(contract.CreatorID))
			{
				profile = player.Profile;
			}
			else if (guest.HasSameID(contract.CreatorID))
			{
				profile = guest.Profile;
			}
		}
		
		if (profile != null) 
		{
			AvatarService.GetPlayerAvatar(profile, callback);
		} 
		else 
		{
			// With no profile found, the creator ID formatted with "D" stands in for the email
			// key.
			AvatarService.GetPlayerAvatar(contract.CreatorID.ToString("D"), callback);
		} 
	}

	public static void GetPlayerAvatar (PlayerProfile profile, Action<Texture2D> callback)
	{
		if(!string.IsNullOrEmpty(profile.facebookID))
		{
			string url = string.Format("graph.facebook.com/{0}/picture", profile.facebookID);
			ExecuteWWW(WebUtility.CreateWWW(url),
			           x =>
			           {
				if (iconsByEmail == null)
					iconsByEmail = new Dictionary<string, BRARIMEXWeakReference<Texture2D>>();
				

				var icon = x.texture;
				BRARIMEXWeakReference<Texture2D> reference;
				// Facebook pictures are cached under the player ID string, not under the email.
				if (iconsByEmail.TryGetValue( profile.Player.ID.ToString("D"), out reference))
					reference.Target = icon;
				else
					iconsByEmail[profile.Player.ID.ToString("D")] = new BRARIMEXWeakReference<Texture2D>(icon);

				callback (icon);
				return;
			});

		}
        // An empty email falls back to the player ID string, the same key the Facebook path caches
        // under.
        var email = string.IsNullOrEmpty(profile.email) ? profile.Player.ID.ToString("D") : profile.email;
        GetPlayerAvatar( email, callback );
	}

	public static void GetPlayerAvatar (string email, Action<Texture2D> callback)
	{
		if (callback == null) throw new ArgumentNullException("callback");

		// A live cached texture is passed to the callback at once, but the download below still
		// runs and calls back again on success.
		if (iconsByEmail != null && iconsByEmail.ContainsKey(email))
		{
			Texture2D 	icon	= iconsByEmail[email].Target;
			if (icon != null) callback(icon);
        }

		if (urlBuilder == null)
		{
			urlBuilder = new GravatarUrlBuilder();
		}

		urlBuilder.Email = email;
		urlBuilder.DefaultOption = GravatarDefaultUrlOptions.Wavatar;
		
		string 	url = urlBuilder.GetURL();
		
		ExecuteWWW(WebUtility.CreateWWW(url), 
			x => 
		{
			// On error the message is logged and the callback is never invoked.
			if (!string.IsNullOrEmpty(x.error))
			{
				UnityEngine.Debug.LogError (x.error);
			}
			else
			{
				if (iconsByEmail == null)
					iconsByEmail = new Dictionary<string, BRARIMEXWeakReference<Texture2D>>();
				
				
				var icon = x.texture;
				BRARIMEXWeakReference<Texture2D> reference;
				if (iconsByEmail.TryGetValue( email, out reference))
					reference.Target = icon;
				else
					iconsByEmail[email] = new BRARIMEXWeakReference<Texture2D>(icon);
				
				callback (icon);
			}
			return;
		});
	}
	
	protected static void ExecuteWWW (WWW request, Action<WWW> onComplete)
	{
		UnityService.Default.StartCoroutine(WaitForRequestComplete(request, onComplete));
	}
	
	protected static IEnumerator WaitForRequestComplete (WWW request, Action<WWW> onComplete)
	{
		// Yielding the WWW resumes the coroutine only after the download finishes, so onComplete
		// sees a finished request.
		yield return request;
		onComplete (request);
	}

    #endregion
}
