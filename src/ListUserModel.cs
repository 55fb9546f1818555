using System.Collections.Generic;

/// <summary>
/// The user list of Json/Online/abc, from which the find-player screen takes its opponents.
/// </summary>
public class ListUserModel
{
    public List<UserModel> RECORDS = new List<UserModel>();
}

public class UserModel
{
    public string userid;
    public string disname;
}
