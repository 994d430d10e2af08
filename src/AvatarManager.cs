/*
 * Returns Avatar instances by id through the base GetInstance, passing it this class's mAvatars
 * dictionary.
 */
using System.Collections.Generic;

public class AvatarManager : Manager<AvatarData, AvatarManager>
{
	private Dictionary<string, Avatar> mAvatars = new Dictionary<string, Avatar>();

	public new Avatar Get(string id)
	{
		return GetInstance(id, mAvatars);
	}
}
