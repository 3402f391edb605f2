/*
 * Maps any key to one of a bounded set of shared lock objects by folding the key's hash code into
 * a small integer slot. Equal keys always get the same object, and different keys can share one.
 */
using System;
using System.Collections.Concurrent;

namespace  TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services {
    public class LockPool {
        private readonly int MaxLocks;
        private readonly ConcurrentDictionary<int, object> Locks = new ConcurrentDictionary<int, object>();

        public LockPool(int maxLocks) {
            if(maxLocks <= 0)
                throw new ArgumentException("Must specify a positive number of locks", "maxLocks");
            MaxLocks = maxLocks;
        }        

        public object GetLockObject(object key) {
            var rawHash = key.GetHashCode();
            // A negative remainder is shifted up by MaxLocks. For example, with MaxLocks 4 and
            // hash -7, -7 % 4 is -3, plus 4 gives 1. With MaxLocks 1 every key lands in slot 0.
            var hash = (rawHash < 0 && MaxLocks > 1) ? (rawHash % MaxLocks) + MaxLocks : (rawHash % MaxLocks);
            // GetOrAdd returns the object already stored for the slot, so every caller that
            // reaches the same slot locks the same object.
            return Locks.GetOrAdd(hash, new object());
        }
    }
}
