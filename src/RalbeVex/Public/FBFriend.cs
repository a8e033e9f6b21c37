/*
 * A Facebook user as the SDK keeps it: id, names, picture address, and extra values by name
 * (such as the user's stored game values read from the server).
 */
using System.Collections.Generic;

namespace RalbeVex.Public
{
    public class FBFriend
    {
        public string fbId;
        public string name;
        public string firstName;
        public string middleName;
        public string lastName;
        public string picUrl;
        public Dictionary<string, string> property = new Dictionary<string, string>();
    }
}
