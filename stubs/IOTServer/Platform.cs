// Stand-in for the IoT platform (not available here): accounts, groups and devices kept in
// memory, seeded from data.json, and the rules of the HTTP API that IOTClient calls. Every reply
// is computed from the request and this state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace IOTServer
{
    public class Account
    {
        public string user { get; set; }
        public string psk { get; set; }
        public string code { get; set; }
    }

    public class Group
    {
        public string id { get; set; }
        public string name { get; set; }
        public string user { get; set; }
    }

    public class Device
    {
        public string sn { get; set; }
        public string psk { get; set; }
        public string name { get; set; }
        public string model { get; set; }
        public string user { get; set; }
        public string sub_user { get; set; } = "";
        public string groupId { get; set; } = "";
        public string frpAddr { get; set; }
        public int online { get; set; }
        public int webPort { get; set; }
        public int noderedPort { get; set; }
        public int fuxaPort { get; set; }
        public int vpnPort { get; set; }
        public int sshPort { get; set; }
    }

    public class Seed
    {
        public string mqttUser { get; set; }
        public string mqttPassword { get; set; }
        public List<Account> accounts { get; set; } = new List<Account>();
        public List<Group> groups { get; set; } = new List<Group>();
        public List<Device> devices { get; set; } = new List<Device>();
    }

    public class Platform
    {
        private readonly Seed state;
        private readonly Random random = new Random();
        private int nextGroupId;

        public Platform(Seed seed)
        {
            state = seed;
            nextGroupId = state.groups.Select(g => int.TryParse(g.id, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
        }

        public Device FindDevice(string sn)
        {
            lock (state) return state.devices.FirstOrDefault(d => d.sn == sn);
        }

        private Account FindAccount(string user)
        {
            return state.accounts.FirstOrDefault(a => string.Equals(a.user, user, StringComparison.OrdinalIgnoreCase));
        }

        private static bool Same(string a, string b)
        {
            return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static JsonObject Code(int code)
        {
            return new JsonObject { ["code"] = code };
        }

        /// <summary>
        /// Answers one API call. query holds the URL's parameters, body the posted JSON object.
        /// Null means no such endpoint.
        /// </summary>
        public JsonObject Handle(string method, string path, NameValueCollection query, JsonObject body)
        {
            string Q(string name) => query[name] ?? "";
            string B(string name) => body?[name]?.ToString() ?? "";
            path = "/" + path.Trim('/');
            lock (state)
            {
                switch (method + " " + path)
                {
                    case "GET /client/terminal/account": return IssueCode(Q("user"));
                    case "GET /client/terminal/login": return CodeLogin(Q("user"), Q("vCode"));
                    case "POST /client/terminal/login": return PasswordLogin(B("user"), B("psk"));
                    case "POST /client/terminal/account": return SetPassword(B("user"), B("psk"), B("vCode"));
                    case "GET /client/terminal/device/group/search": return SearchGroups(Q("user"));
                    case "GET /client/terminal/device/search": return SearchDevices(query);
                    case "POST /client/terminal/device/group/add": return AddGroup(B("user"), B("groupName"));
                    case "POST /client/terminal/device/group/update": return RenameGroup(B("id"), B("name"));
                    case "POST /client/terminal/device/group/del": return DeleteGroup(B("id"));
                    case "POST /client/terminal/device/add": return AddDevice(B("model"), B("sn"), B("psk"), B("name"), B("uid"), B("groupId"));
                    case "POST /client/terminal/device/rename": return RenameDevice(B("sn"), B("psk"), B("name"), B("username"));
                    case "POST /client/terminal/device/delete": return DeleteDevice(B("sn"), B("psk"), B("user"));
                    case "POST /client/terminal/device/move": return MoveDevice(B("sn"), B("psk"), B("user"), B("groupId"));
                    case "POST /client/terminal/device/share": return ShareDevice(B("sn"), B("psk"), B("user"), B("subUser"));
                    case "POST /client/terminal/device/unshare": return UnshareDevice(B("sn"), B("psk"), B("user"));
                    default: return null;
                }
            }
        }

        // 0 code issued (printed on the console), 1 unknown user.
        private JsonObject IssueCode(string user)
        {
            Account account = FindAccount(user);
            if (account == null)
                return Code(1);
            account.code = random.Next(100000, 1000000).ToString();
            Console.WriteLine("verification code for " + account.user + ": " + account.code);
            return Code(0);
        }

        // 0 when vCode is the user's last code; 1 otherwise.
        private JsonObject CodeLogin(string user, string vCode)
        {
            Account account = FindAccount(user);
            return Code(account != null && account.code != null && account.code == vCode ? 0 : 1);
        }

        // 0 ok, 1 wrong password, 2 unknown user, 3 no password set yet.
        private JsonObject PasswordLogin(string user, string psk)
        {
            Account account = FindAccount(user);
            if (account == null)
                return Code(2);
            if (string.IsNullOrEmpty(account.psk))
                return Code(3);
            return Code(account.psk == psk ? 0 : 1);
        }

        // 0 password set, 1 unknown user, 2 wrong code.
        private JsonObject SetPassword(string user, string psk, string vCode)
        {
            Account account = FindAccount(user);
            if (account == null)
                return Code(1);
            if (account.code == null || account.code != vCode)
                return Code(2);
            account.psk = psk;
            account.code = null;
            return Code(0);
        }

        /// <summary>The user's own devices and those shared to the user.</summary>
        private IEnumerable<Device> Visible(string user)
        {
            return state.devices.Where(d => Same(d.user, user) || Same(d.sub_user, user));
        }

        /// <summary>The group a device stands in for this user: a shared device is in the default group.</summary>
        private static string GroupOf(Device d, string user)
        {
            return Same(d.user, user) ? d.groupId : "";
        }

        private JsonObject SearchGroups(string user)
        {
            List<Device> mine = Visible(user).ToList();
            JsonArray data = new JsonArray();
            foreach (Group g in state.groups.Where(g => Same(g.user, user)))
            {
                List<Device> inGroup = mine.Where(d => GroupOf(d, user) == g.id).ToList();
                data.Add(new JsonObject { ["id"] = g.id, ["name"] = g.name, ["online"] = inGroup.Count(d => d.online == 1), ["total"] = inGroup.Count });
            }
            List<Device> inDefault = mine.Where(d => GroupOf(d, user) == "").ToList();
            return new JsonObject
            {
                ["num"] = data.Count,
                ["defgrp_online"] = inDefault.Count(d => d.online == 1),
                ["defgrp_total"] = inDefault.Count,
                ["data"] = data
            };
        }

        // Rows index .. index+num-1 of the user's devices in one group (no groupId: the default
        // group), filtered by model, sn and name substrings and the online flag.
        private JsonObject SearchDevices(NameValueCollection q)
        {
            string user = q["user"] ?? "";
            IEnumerable<Device> found = Visible(user).Where(d => GroupOf(d, user) == (q["groupId"] ?? ""));
            if (!string.IsNullOrEmpty(q["model"]))
                found = found.Where(d => d.model == q["model"]);
            if (!string.IsNullOrEmpty(q["sn"]))
                found = found.Where(d => d.sn.Contains(q["sn"], StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrEmpty(q["name"]))
                found = found.Where(d => (d.name ?? "").Contains(q["name"], StringComparison.OrdinalIgnoreCase));
            if (int.TryParse(q["online"], out int online))
                found = found.Where(d => d.online == online);
            List<Device> all = found.ToList();
            int.TryParse(q["index"], out int index);
            if (!int.TryParse(q["num"], out int num))
                num = 10;
            JsonArray data = new JsonArray();
            foreach (Device d in all.Skip(Math.Max(index, 0)).Take(num))
            {
                data.Add(new JsonObject
                {
                    ["sn"] = d.sn, ["name"] = d.name, ["psk"] = d.psk, ["user"] = d.user, ["sub_user"] = d.sub_user,
                    ["groupId"] = GroupOf(d, user), ["frpAddr"] = d.frpAddr, ["online"] = d.online,
                    ["webPort"] = d.webPort, ["noderedPort"] = d.noderedPort, ["fuxaPort"] = d.fuxaPort,
                    ["vpnPort"] = d.vpnPort, ["sshPort"] = d.sshPort
                });
            }
            return new JsonObject { ["code"] = 0, ["total"] = all.Count, ["num"] = data.Count, ["data"] = data };
        }

        // 0 ok, 1 a group of that name exists, 2 empty name.
        private JsonObject AddGroup(string user, string groupName)
        {
            if (groupName.Trim().Length == 0)
                return new JsonObject { ["code"] = 2, ["groupId"] = "" };
            if (state.groups.Any(g => Same(g.user, user) && g.name == groupName))
                return new JsonObject { ["code"] = 1, ["groupId"] = "" };
            Group group = new Group { id = (nextGroupId++).ToString(), name = groupName, user = user };
            state.groups.Add(group);
            return new JsonObject { ["code"] = 0, ["groupId"] = group.id };
        }

        // 0 ok, 1 no such group, 2 empty name.
        private JsonObject RenameGroup(string id, string name)
        {
            Group group = state.groups.FirstOrDefault(g => g.id == id);
            if (group == null)
                return new JsonObject { ["code"] = 1, ["err"] = "no such group" };
            if (name.Trim().Length == 0)
                return new JsonObject { ["code"] = 2, ["err"] = "empty name" };
            group.name = name;
            return new JsonObject { ["code"] = 0, ["err"] = "" };
        }

        // 0 ok (its devices return to the default group), 1 no such group.
        private JsonObject DeleteGroup(string id)
        {
            Group group = state.groups.FirstOrDefault(g => g.id == id);
            if (group == null)
                return Code(1);
            state.groups.Remove(group);
            foreach (Device d in state.devices.Where(d => d.groupId == id))
                d.groupId = "";
            return Code(0);
        }

        // 0 ok, 1 no such sn, 2 wrong psk, 3 already this user's, 4 another user's.
        private JsonObject AddDevice(string model, string sn, string psk, string name, string uid, string groupId)
        {
            Device d = state.devices.FirstOrDefault(x => x.sn == sn && (model == "" || x.model == model));
            if (d == null)
                return Code(1);
            if (d.psk != psk)
                return Code(2);
            if (Same(d.user, uid))
                return Code(3);
            if (!string.IsNullOrEmpty(d.user))
                return Code(4);
            d.user = FindAccount(uid)?.user ?? uid;
            d.groupId = state.groups.Any(g => g.id == groupId && Same(g.user, uid)) ? groupId : "";
            if (name.Length > 0)
                d.name = name;
            return Code(0);
        }

        /// <summary>The device, when sn and psk match and user owns it; else null.</summary>
        private Device Owned(string sn, string psk, string user)
        {
            Device d = state.devices.FirstOrDefault(x => x.sn == sn);
            return d != null && d.psk == psk && Same(d.user, user) ? d : null;
        }

        // 0 ok, 1 refused.
        private JsonObject RenameDevice(string sn, string psk, string name, string user)
        {
            Device d = Owned(sn, psk, user);
            if (d == null || name.Trim().Length == 0)
                return Code(1);
            d.name = name;
            return Code(0);
        }

        // 0 ok: the device is free again. 1 refused.
        private JsonObject DeleteDevice(string sn, string psk, string user)
        {
            Device d = Owned(sn, psk, user);
            if (d == null)
                return Code(1);
            d.user = null;
            d.sub_user = "";
            d.groupId = "";
            return Code(0);
        }

        // 0 ok (no groupId: the default group), 1 refused, 2 no such group of this user.
        private JsonObject MoveDevice(string sn, string psk, string user, string groupId)
        {
            Device d = Owned(sn, psk, user);
            if (d == null)
                return Code(1);
            if (groupId != "" && !state.groups.Any(g => g.id == groupId && Same(g.user, user)))
                return Code(2);
            d.groupId = groupId;
            return Code(0);
        }

        // 0 ok, 1 unknown user, 2 sharing to oneself, 3 already shared, 4 not the owner, 5 wrong psk.
        private JsonObject ShareDevice(string sn, string psk, string user, string subUser)
        {
            Device d = state.devices.FirstOrDefault(x => x.sn == sn);
            if (d == null || !Same(d.user, user))
                return Code(4);
            if (d.psk != psk)
                return Code(5);
            Account sub = FindAccount(subUser);
            if (sub == null)
                return Code(1);
            if (Same(sub.user, user))
                return Code(2);
            if (!string.IsNullOrEmpty(d.sub_user))
                return Code(3);
            d.sub_user = sub.user;
            return Code(0);
        }

        // 0 ok, 1 no such device, 2 not the owner, 3 not shared, 4 wrong psk.
        private JsonObject UnshareDevice(string sn, string psk, string user)
        {
            Device d = state.devices.FirstOrDefault(x => x.sn == sn);
            if (d == null)
                return Code(1);
            if (!Same(d.user, user))
                return Code(2);
            if (string.IsNullOrEmpty(d.sub_user))
                return Code(3);
            if (d.psk != psk)
                return Code(4);
            d.sub_user = "";
            return Code(0);
        }
    }
}
