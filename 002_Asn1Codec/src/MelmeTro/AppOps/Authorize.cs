/*
 * Decides whether a request may proceed and writes a single allow output that is true only when
 * the user passes the account checks and the remote address is loopback or trusted. Exec resolves
 * the user through UserAccount, or, for an unknown user on a secure web request, through the group
 * accounts whose roles the web user holds. EvalAllowedRoles then checks the method, script, and
 * allowed user and role lists. Finally the IP address is tested against loopback addresses and the
 * Application setting trustedip, using range, wildcard and scope-id-tolerant matching.
 */
using System;
using System.Net;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro.AppOps
{
  /// <summary>
  /// Application operation for Autorization.
  /// </summary>
  public partial class Authorize : MIRORELOperation
  {
    /// <summary>
    /// Execute the request.
    /// </summary>
    /// <param name="context">Request context.</param>
    public void Exec(MIRORELContext context)
    {
      bool allow = false;
      bool local = false;
      object user = context.GetInput("user");
      object method = context.GetInput("method");
      object ipAddress = context.GetInput("ipaddress");
      object script = context.GetInput("script");
      object allowedUsersObj = context.GetInput("allowedusers");
      object allowedRoles = context.GetInput("allowedroles");

      // An empty user leaves allow false, so the request is denied without reading any settings.
      if (!StringUtil.IsNullOrEmpty((string)user))
      {
        UserAccount account = UserAccount.FindUserByName(context, (string)user);
        if (account == null)
        {
          // Fallback for a name with no account: only a secure web request whose authenticated
          // user name equals the input user qualifies.
          object webContext = ContextHolder.GetCurrent();
          if (webContext is WebContext && ((WebContext)webContext).IsSecureRequest() && string.Equals((string)user, ((WebContext)webContext).GetUserName()))
          {
            TypedStack<UserAccount> groupUsers = UserAccount.GetGroupUsers(context);
            // The loop stops at the first group that grants access; a group counts only if the web
            // user is in a role named after that group account and the group account passes
            // EvalAllowedRoles.
            for (int i = 0; !allow && groupUsers != null && i < groupUsers.GetCount(); i++)
            {
              UserAccount groupUser = groupUsers.ReadAt(i);
              allow = ((WebContext)webContext).IsUserInRole(groupUser.GetUserName()) && EvalAllowedRoles(groupUser, (string)method, (string)script, (string)allowedUsersObj, (string)allowedRoles);
            }
          }
        }
        else
        {
          allow = EvalAllowedRoles(account, (string)method, (string)script, (string)allowedUsersObj, (string)allowedRoles);
        }
      }

      ApiSession storage = DatabaseConnector.CreateStorage(context);
      try
      {
        // The address check runs only after the account checks pass; otherwise local stays false.
        if (allow)
        {
          // The IPv4 and IPv6 loopback forms, including the uncompressed IPv6 spelling, are
          // trusted by exact string match without reading settings.
          string[] ALLOW_IPS = new string[] { "127.0.0.1", "::1", "0:0:0:0:0:0:0:1" };
          if (Array.IndexOf(ALLOW_IPS, (string)ipAddress) >= 0)
          {
            local = true;
          }
          else
          {
            // Settings are opened and loaded only for non-loopback addresses.
            storage.Open();
            TypedHashtable<string, string> settings = storage.Load("Application");
            if (settings.ContainsKey("trustedip"))
            {
              string[] trustedIP = StringUtil.gy(settings.Get2("trustedip"), true, ",");
              foreach (string val in trustedIP)
              {
                // An entry matches if it is a start-end range containing the address (MatchIp), a
                // wildcard pattern matching the address, or a pattern that matches once an IPv6
                // scope id is removed (MatchAddress). The first match ends the search.
                if (MatchIp(val, (string)ipAddress) || WildcardMatcher.MatchPattern((string)ipAddress, val) || MatchAddress(val, (string)ipAddress))
                {
                  local = true;
                  break;
                }
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any failure during the address check, including loading settings, denies the request
        // instead of propagating.
        allow = false;
        local = false;
      }
      finally
      {
        // Both flags must be true, so an authorized user calling from an untrusted address still
        // gets false.
        context.SetOutput("allow", allow && local ? "true" : "false");
        context.PushItem();
        storage.Close();
      }
    }

    /// <summary>
    /// Check for permissions.
    /// </summary>
    /// <param name="account">User account.</param>
    /// <param name="method">The HTTP request method.</param>
    /// <param name="script">Request script.</param>
    /// <param name="allowedUsersObj">The list of allowed user.</param>
    /// <param name="allowedRoles">The list of allowed role.</param>
    /// <returns>True if the user/roles have the specified permissions. Otherwise, false.</returns>
    private static bool EvalAllowedRoles(UserAccount account, string method, string script, string allowedUsersObj, string allowedRoles)
    {
      // Phase one checks the HTTP method against the account's method list, and phase two narrows
      // by script, allowed users and allowed roles; a null or inactive account, or an empty
      // method, gives false.
      bool allow = false;
      if (account != null && account.IsActive())
      {
        object ao = account.GetMethod();
        if (!StringUtil.IsNullOrEmpty(method))
        {
          // A method list of exactly "*" allows any method.
          if (string.Equals((string)ao, "*"))
          {
            allow = true;
          }
          else
          {
            // For api.rsc and admin.rsc requests, OPTIONS and HEAD are allowed whatever the method
            // list holds.
            if (IsApiServiceRequest(script) || IsAppsServiceRequest(script))
            {
              if (ByteConverter.EqualsOrdinalIgnoreCase(method, "options") || ByteConverter.EqualsOrdinalIgnoreCase(method, "head"))
              {
                allow = true;
              }
            }
            // Each non-empty entry of roles is compared with method ignoring case, and one match
            // allows.
            string[] roles = StringUtil.gy((string)ao, true, ",");
            foreach (var role in roles)
            {
              if (StringUtil.IsNullOrEmpty(role))
                continue;
              if (ByteConverter.EqualsOrdinalIgnoreCase(role, method))
              {
                allow = true;
                break;
              }
            }
          }
        }

        if (allow)
        {
          // The user and role lists apply only to ordinary scripts; api.rsc and admin.rsc requests
          // skip them.
          if (!IsApiServiceRequest(script) && !IsAppsServiceRequest(script))
          {
            if (!StringUtil.IsNullOrEmpty(allowedUsersObj))
            {
              // When allowedusers is given, the account name must be one of its tokens; comma,
              // semicolon, space, tab and newline all separate tokens.
              allow = StringUtil.IsMember(account.GetUserName(), StringUtil.SplitTokens(allowedUsersObj, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true));
            }
            // Roles are consulted when no user list was given or the user was not in it, so a role
            // can still grant access; with neither list, the method result stands. Example:
            // allowedusers "ops", account "qa" and empty allowedroles give false.
            if ((!allow || StringUtil.IsNullOrEmpty(allowedUsersObj)) && !StringUtil.IsNullOrEmpty(allowedRoles))
            {
              string[] roles = StringUtil.SplitTokens(allowedRoles, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);
              if (roles != null)
              {
                bool flag = false;
                for (int i = 0; i < roles.Length; i++)
                {
                  // A group account matches a role equal to its own name, case-sensitively; a user
                  // account matches when IsReservedUserName accepts the role.
                  if (account.IsGroup())
                  {
                    flag = string.Equals(account.GetUserName(), roles[i]);
                  }
                  else
                  {
                    flag = account.IsReservedUserName(roles[i]);
                  }
                  if (flag)
                  {
                    break;
                  }
                }
                // allow takes the last comparison's result, which is true only if the loop broke
                // on a match; an empty token list gives false.
                allow = flag;
              }
            }
          }

          // admin.rsc is restricted to the account named admin, compared ignoring case, and this
          // overrides every earlier result.
          if (IsAppsServiceRequest(script))
          {
            allow = StringUtil.EqualsIgnoreCase(account.GetUserName(), "admin");
          }
        }
      }
      return allow;
    }

    /// <summary>
    /// Check if it is a service request or not.
    /// </summary>
    /// <param name="script">Request script.</param>
    /// <returns>True if request is for service. Otherwise, false.</returns>
    private static bool IsApiServiceRequest(string script)
    {
      if (StringUtil.IsNullOrEmpty(script))
      {
        return false;
      }

      // After separators are normalized, a bare name must equal api.rsc exactly, while a path
      // ending in /api.rsc or \api.rsc matches ignoring case.
      script = StringUtil.NormalizeFileSeparator(script);

      return string.Equals(script, "api.rsc") || script.EndsWith("/api.rsc", StringComparison.OrdinalIgnoreCase) || script.EndsWith("\\api.rsc", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Check if it is an admin service request or not.
    /// </summary>
    /// <param name="script">Request script.</param>
    /// <returns>True if request is for the admin service. Otherwise, false.</returns>
    private static bool IsAppsServiceRequest(string script)
    {
      // Only the exact names admin.rsc and /admin.rsc match, ignoring case; admin.rsc under any
      // other folder does not.
      bool isApps = StringUtil.EqualsIgnoreCase(script, "/admin.rsc") || StringUtil.EqualsIgnoreCase(script, "admin.rsc");
      return isApps;
    }

    /// <summary>
    /// Check if two IP addresses are matching.
    /// </summary>
    /// <param name="account">IP address 1.</param>
    /// <param name="ipAddress">IP Address 2.</param>
    /// <returns>True if two IP addresses are matching. Otherwise, false.</returns>
    private static bool MatchAddress(string account, string ipAddress)
    {
      if (StringUtil.IsNullOrEmpty(account) || StringUtil.IsNullOrEmpty(ipAddress))
      {
        return false;
      }

      // If the address carries an IPv6 scope id and the pattern does not, the scope id is removed
      // first, so "fe80::1%4" is tested against "fe80::*" as "fe80::1".
      int index = ipAddress.IndexOf('%');
      if (index != -1 && account.IndexOf('%') == -1)
      {
        // ipv6 account(no scopeid) contains ipv6 address(with scopeid), return matched
        ipAddress = ipAddress.Substring(0, index);
      }
      return WildcardMatcher.MatchPattern(account, ipAddress);
    }

    /// <summary>
    /// Check if two IP addresses are matching.
    /// </summary>
    /// <param name="ipRange">IP address range.</param>
    /// <param name="ipAddress">IP address.</param>
    /// <returns>True if IP address is within the IP range. Otherwise, false.</returns>
    private static bool MatchIp(string ipRange, string ipAddress)
    {
      if (StringUtil.IsNullOrEmpty(ipRange) || StringUtil.IsNullOrEmpty(ipAddress))
      {
        return false;
      }

      string[] range = StringUtil.Split(ipRange, true, "-", true);

      if (range == null || range.Length != 2 || StringUtil.IsNullOrEmpty(range[0]) || StringUtil.IsNullOrEmpty(range[1]))
      {
        return false;
      }

      try
      {
        // IPAddress.Parse throws on malformed text, and the catch turns that into false.
        byte[] ip = IPAddress.Parse(ipAddress).GetAddressBytes();
        byte[] start = IPAddress.Parse(range[0]).GetAddressBytes();
        byte[] end = IPAddress.Parse(range[1]).GetAddressBytes();

        if (ip is byte[] && start is byte[] && end is byte[])
        {
          // When all three addresses are 4-byte IPv4 values they are compared as long integers; if
          // any of them is longer, the comparison moves to MatchIpV6.
          if (ip.Length <= 4 && start.Length <= 4 && end.Length <= 4)
          {
            long address = StringUtil.FromBytes(ip, 0, ip.Length);
            long startAddress = StringUtil.FromBytes(start, 0, start.Length);
            long endAddress = StringUtil.FromBytes(end, 0, end.Length);

            // Reversed bounds are swapped, so the order in which the two ends are written does not
            // matter; both ends are inclusive.
            if (startAddress > endAddress)
            {
              long temp = endAddress;
              endAddress = startAddress;
              startAddress = temp;
            }

            return startAddress <= address && endAddress >= address;
          }
          else
          {
            return MatchIpV6(ip, start, end);
          }
        }
      }
      catch (Exception e)
      {
        return false;
      }

      return false;
    }

    /// <summary>
    /// Check if two IP addresses are matching.
    /// </summary>
    /// <param name="ip">IP address.</param>
    /// <param name="start">Start IP address.</param>
    /// <param name="end">End IP address.</param>
    /// <returns>True if the IP address is within the range. Otherwise, false.</returns>
    private static bool MatchIpV6(byte[] ip, byte[] start, byte[] end)
    {
      // The address bytes become big numbers built with sign argument 1, then reversed bounds are
      // swapped and the address is compared inclusively against both ends.
      BigNumber address = new BigNumber(1, ip);
      BigNumber startAddress = new BigNumber(1, start);
      BigNumber endAddress = new BigNumber(1, end);

      if (startAddress.CompareTo(endAddress) > 0)
      {
        BigNumber temp = endAddress;
        endAddress = startAddress;
        startAddress = temp;
      }

      return address.CompareTo(startAddress) >= 0 && address.CompareTo(endAddress) <= 0;
    }

    /// <summary>
    /// Information about the service.
    /// </summary>
    /// <returns>Information about the service.</returns>
    public string Info()
    {
      return "<mirorel:info desc='Gets the users.'>" +
            "<input name='user' description='The name of the user trying to access the service.'/>" +
            "<input name='roles' description='The roles of the user.'/>" +
            "<input name='script' description='The script that is being accessed.' req='true'/>" +
            "<input name='method' description='The method of the request.' def='GET'/>" +
            "<input name='ipaddress' description='The IP address of the remote host.' />" +
            "<input name='allowedusers' description='The comma seperated list of allowed users.' />" +
            "<input name='allowedroles' description='The comma seperated list of allowed roles.' />" +
            "<output name='allow' description='Whether or not the request should be allowed'/>" +
            "</mirorel:info>";
    }
  }
}
