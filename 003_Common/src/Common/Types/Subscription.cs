/*
 * Holds a subscription's id, key, expiration, user count, sharer info template, version,
 * two-factor settings and two flags, and compares by value. The copy constructor, Equals and
 * GetHashCode each cover the same ten fields, so a copy equals its source and hashes the same.
 * When adding a field, update all three together, or copies will drop it and equality will ignore
 * it.
 */
using System;
using System.Collections.Generic;

namespace Common.Types
{
    public class Subscription
    {
        private int _id;

        private int _users;

        private int _version;

        private bool _twoFAEnabled;

        private bool _isFreshdeskSet;

        private bool _forceDetachment;

        public int Id { get => _id; set => _id = value; }

        public string Key { get => _key; set => _key = value; }

        public DateTime Expiration { get => _expiration; set => _expiration = value; }

        public int Users { get => _users; set => _users = value; }

        public string SharerInfoTemplate { get => _sharerInfoTemplate; set => _sharerInfoTemplate = value; }

        public int Version { get => _version; set => _version = value; }

        public bool TwoFAEnabled { get => _twoFAEnabled; set => _twoFAEnabled = value; }

        public int TwoFAConnectLifespan { get => _twoFAConnectLifespan; set => _twoFAConnectLifespan = value; }

        public bool IsFreshdeskSet { get => _isFreshdeskSet; set => _isFreshdeskSet = value; }

        public bool ForceDetachment { get => _forceDetachment; set => _forceDetachment = value; }

        private string _key = string.Empty;

        /// <summary>
        /// An unset subscription carries DateTime.MinValue as its expiration, not a real date.
        /// </summary>
        private DateTime _expiration = DateTime.MinValue;

        private string _sharerInfoTemplate = string.Empty;

        private int _twoFAConnectLifespan = 96;

        /// <summary>
        /// Copies all ten fields from the source. A null source is accepted and leaves every field
        /// at its default. User's copy constructor relies on this when the user's Subscription is
        /// null.
        /// </summary>
        public Subscription(Subscription subscription)
        {
            if (subscription == null)
            {
                return;
            }

            Id = subscription.Id;
            Key = subscription.Key;
            Expiration = subscription.Expiration;
            Users = subscription.Users;
            SharerInfoTemplate = subscription.SharerInfoTemplate;
            Version = subscription.Version;
            TwoFAEnabled = subscription.TwoFAEnabled;
            TwoFAConnectLifespan = subscription.TwoFAConnectLifespan;
            IsFreshdeskSet = subscription.IsFreshdeskSet;
            ForceDetachment = subscription.ForceDetachment;
        }

        public Subscription()
        {
        }

        /// <summary>
        /// The as cast turns a null or non-Subscription argument into false. Strings compare by
        /// ordinal value through ==, and the other fields compare directly.
        /// </summary>
        public override bool Equals(object obj)
        {
            Subscription subscription = obj as Subscription;
            return subscription != null &&
                   _id == subscription._id &&
                   _key == subscription._key &&
                   _expiration == subscription._expiration &&
                   _users == subscription._users &&
                   _sharerInfoTemplate == subscription._sharerInfoTemplate &&
                   _version == subscription._version &&
                   _twoFAEnabled == subscription._twoFAEnabled &&
                   _twoFAConnectLifespan == subscription._twoFAConnectLifespan &&
                   _isFreshdeskSet == subscription._isFreshdeskSet &&
                   _forceDetachment == subscription._forceDetachment;
        }

        /// <summary>
        /// Folds each field into the hash in the same order Equals checks them, so equal
        /// subscriptions always hash alike. Multiplication wraps on overflow in the default
        /// unchecked context, and a null string contributes 0 through EqualityComparer. Every field
        /// is settable, so changing a subscription while it is a dictionary key or set member makes
        /// it unfindable there.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 411468021;
            hashCode = hashCode * -1521134295 + _id.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_key);
            hashCode = hashCode * -1521134295 + _expiration.GetHashCode();
            hashCode = hashCode * -1521134295 + _users.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_sharerInfoTemplate);
            hashCode = hashCode * -1521134295 + _version.GetHashCode();
            hashCode = hashCode * -1521134295 + _twoFAEnabled.GetHashCode();
            hashCode = hashCode * -1521134295 + _twoFAConnectLifespan.GetHashCode();
            hashCode = hashCode * -1521134295 + _isFreshdeskSet.GetHashCode();
            hashCode = hashCode * -1521134295 + _forceDetachment.GetHashCode();
            return hashCode;
        }
    }
}
