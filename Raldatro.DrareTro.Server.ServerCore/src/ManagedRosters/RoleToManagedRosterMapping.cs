using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters
{
    //A class to keep ones head from exploding by keeping track of objects
    //roles, Domains', and managed rosters for that object
    internal class RoleToManagedRosterMapping
    {
        //For each role to domain mapping we have a list of managed roster ids
        private readonly Dictionary<string, Dictionary<string, List<int>>> _roleNameToDomainToRosterIDMapping =
            new Dictionary<string, Dictionary<string, List<int>>>();

        //Add a managed roster id and associated it with a discrete role and domain combination
        public void AddRoleMapping(string role, string domain, int rosterId)
        {
            // The nesting is role, then domain, then roster IDs; the same roster ID can be listed
            // more than once for a pair.
            Dictionary<string, List<int>> domainToRosterId;

            if(_roleNameToDomainToRosterIDMapping.ContainsKey(role))
            { //role is an item in our dictionary
                domainToRosterId = _roleNameToDomainToRosterIDMapping[role];

                AddDomainMapping(domain, domainToRosterId, rosterId);
            }
            else 
            { //role is not present, add it and the domain
                domainToRosterId = new Dictionary<string, List<int>>();
                _roleNameToDomainToRosterIDMapping.Add(role, domainToRosterId);

                AddDomainMapping(domain, domainToRosterId, rosterId);
            }
        }

        //Remove a managed roster id and associated it with a discrete role and domain combination
        public void RemoveRoleMapping(string role, string domain, int rosterId)
        {
            //We check if the role is present but not if the domain is, if a domain is missing it has nothing to remove
            if (_roleNameToDomainToRosterIDMapping.ContainsKey(role))
            { //role is an item in our dictionary
                Dictionary<string, List<int>> domainToRosterId = _roleNameToDomainToRosterIDMapping[role];
                if(domainToRosterId.ContainsKey(domain))
                {//domain is a legitimate option
                    List<int> rosterIDs = domainToRosterId[domain];

                    //remove the object
                    rosterIDs.Remove(rosterId);
                }
            }
        }

        //Lookup the roster IDs the role falls into
        public List<int> GetRosterIdsForForRole(string role, string domain)
        {
            // A new list is returned every time; it is empty when either the role or the domain is
            // unknown.
            List<int> rosterIds = new List<int>();

            if(_roleNameToDomainToRosterIDMapping.ContainsKey(role))
            { //role is an item in our dictionary
                Dictionary<string, List<int>> domainToRosterId = _roleNameToDomainToRosterIDMapping[role];
                if (domainToRosterId.ContainsKey(domain))
                { //it is a valid domain
                    //cannot place by reference because changes to the actual list would desync and clone returning.

                    rosterIds.AddRange(domainToRosterId[domain]);
                }
            }

            //returning empty list if there are no rosters indicated for this role
            return rosterIds;
        }

        private void AddDomainMapping(string domain, Dictionary<string, List<int>> domainToRosterId, int rosterId)
        {
            List<int> rosterIds;
            if(domainToRosterId.ContainsKey(domain))
            {//the key is already there, that is our list
                rosterIds = domainToRosterId[domain];
            }else
            {//no key exists, make one
                rosterIds = new List<int>();
                domainToRosterId.Add(domain, rosterIds);
            }

            //finalize list relationship, add rosterID
            rosterIds.Add(rosterId);
        }
    }
}
