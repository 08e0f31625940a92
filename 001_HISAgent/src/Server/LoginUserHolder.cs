/*
 * Process-wide registry of logged-in doctors. Profiles are stored by user code in
 * LoginUserContext, and LatestUserCode names the user whose hospital ApiRequest uses when it must
 * log in a code it does not know. addUser makes the added code the latest; removeUser keeps the
 * latest unless that user is removed, in which case the last remaining entry takes over, or null
 * when none remain.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HisAgent.Server
{
    class LoginUserHolder
    {

        private static Logger logger = LogManager.GetCurrentClassLogger();


        public static Dictionary<string, LoginUserProfile> LoginUserContext = new Dictionary<string, LoginUserProfile>();
        public static string LatestUserCode = null;

        /// <summary>
        /// Returns null for a null code (logged as an error) and for an unknown code.
        /// </summary>
        public static LoginUserProfile getUser(string code)
        {
            if (code == null)
            {
                logger.Error("getUser error, code is null");
                return null;
            }
            LoginUserProfile result = null;
            try
            {
                if(LoginUserContext.ContainsKey(code))
                {
                    LoginUserContext.TryGetValue(code, out result);
                }
            }
            catch(Exception e)
            {
                logger.Error(e);
            }
            return result;
        }

        public static void addUser(string code, LoginUserProfile profile)
        {
            if (code == null || profile == null)
            {
                logger.Error("addUser error, code or profile is null, {0},{1}", code, profile);
                return;
            }

            //重建字典而非Remove：Remove空出的位置会被后登录的用户占用，遍历顺序就不再是登录顺序
            if (LoginUserContext.ContainsKey(code))
            {
                LoginUserContext = LoginUserContext.Where(o => o.Key != code).ToDictionary(o => o.Key, o => o.Value);
            }
            // Re-adding a code puts it at the end, since the rebuild above dropped its old entry.
            LoginUserContext.Add(code, profile);
            resetLatestUserCode(code);
        }

        public static void removeUser(string code)
        {
            if (code == null)
            {
                logger.Error("removeUser error, code or profile is null");
                return;
            }


            if (LoginUserContext.ContainsKey(code))
            {
                LoginUserContext = LoginUserContext.Where(o => o.Key != code).ToDictionary(o => o.Key, o => o.Value);
            }

            //重置最新UserCode
            if (LoginUserContext.Count <= 0)
            {
                resetLatestUserCode(null);
                return;
            }

            if (!code.Equals(LatestUserCode))
            {
                return;
            }

            // The last key enumerated is the most recently added remaining user, given the order
            // addUser keeps; e.g. add A, B, C, then remove C: B becomes latest; removing A
            // afterwards leaves B.
            string lastKey = null;
            foreach (KeyValuePair<string, LoginUserProfile> kvp in LoginUserContext)
            {
                lastKey = kvp.Key;
            }
            resetLatestUserCode(lastKey);


        }

        public static LoginUserProfile getLatestUser()
        {
            return getUser(LatestUserCode);
        }

        public static void resetLatestUserCode(string code)
        {
            LatestUserCode = code;
        }

        public static int getCount()
        {
            return LoginUserContext.Count;
        }

    }


    /// <summary>
    /// Per-user login state; HospitalId and UserCode let ApiRequest log the user in again, and
    /// Token is sent as the X-Auth-Token header.
    /// </summary>
    class LoginUserProfile
    {
        public int HospitalId { get; set; }

        public string UserCode { get; set; }

        public string Avatar { get; set; }

        public string Username { get; set; }

        public string ProjectName { get; set; }

        public bool ShowProjectName { get; set; }

        public string Name { get; set; }

        public long ExpiredAt { get; set; }

        //平台自动关闭时长
        public int CloseAgentTime { get; set; }

        public string HospitalName { get; set; }

        public string Token { get; set; }
    }

}
