// Stand-in for Unity Gaming Services: Core, Authentication (a plain sign-in that hands out a new
// player id) and Relay (allocations and join codes kept in this process).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        /// <summary>
        /// Completes at once and sets nothing up, while the real call initializes the services and
        /// can fail.
        /// </summary>
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        public event Action SignedIn;
        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            PlayerId = Guid.NewGuid().ToString("N");
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Relay.Models
{
    using Unity.Networking.Transport.Relay;

    public class Allocation
    {
        public Guid AllocationId { get; internal set; }
        internal string joinCode;
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; internal set; }
        internal string joinCode;
    }

    public static class AllocationUtils
    {
        public static RelayServerData ToRelayServerData(Allocation allocation, string connectionType) =>
            new RelayServerData { joinCode = allocation.joinCode ?? "", connectionType = connectionType };

        public static RelayServerData ToRelayServerData(JoinAllocation allocation, string connectionType) =>
            new RelayServerData { joinCode = allocation.joinCode, connectionType = connectionType };
    }
}

namespace Unity.Services.Relay
{
    using Unity.Services.Relay.Models;

    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message) { }
    }

    /// <summary>Allocations made in this process; a join code is good only for one of them.</summary>
    public class RelayService
    {
        public static RelayService Instance { get; } = new RelayService();

        static readonly Dictionary<Guid, Allocation> allocations = new Dictionary<Guid, Allocation>();
        static readonly System.Random codes = new System.Random();

        internal static void ResetStandIn() => allocations.Clear();

        /// <summary>
        /// The connection count and region are ignored here, while the real Relay service limits
        /// the allocation to that many connections and places it in that region.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null)
        {
            var allocation = new Allocation { AllocationId = Guid.NewGuid() };
            allocations[allocation.AllocationId] = allocation;
            return Task.FromResult(allocation);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            if (!allocations.TryGetValue(allocationId, out Allocation allocation))
                return Task.FromException<string>(new RelayServiceException("Unknown allocation"));
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            char[] code = new char[6];
            for (int i = 0; i < code.Length; i++) code[i] = letters[codes.Next(letters.Length)];
            allocation.joinCode = new string(code);
            return Task.FromResult(allocation.joinCode);
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            foreach (Allocation allocation in allocations.Values)
                if (allocation.joinCode != null && allocation.joinCode == joinCode)
                    return Task.FromResult(new JoinAllocation { AllocationId = allocation.AllocationId, joinCode = joinCode });
            return Task.FromException<JoinAllocation>(new RelayServiceException("Join code not found"));
        }
    }
}
