/*
 * Abstract base for objects that accept inventory items: it raises the static Registering event
 * from Start and Deregistering from OnDestroy, so subclasses overriding either must call the base,
 * as ItemCatcher does.
 */
using UnityEngine;
using System.Collections.Generic;


	public abstract class ItemUser : MonoBehaviour
	{
        public delegate void ItemUserRegistrationHandler(ItemUser iu);
        public static event ItemUserRegistrationHandler Registering;
        public static event ItemUserRegistrationHandler Deregistering;

        protected virtual void Start()
        {
            OnRegistering();
        }

        protected virtual void OnDestroy()
        {
            OnDeregistering();
        }

        protected virtual void OnRegistering()
        {
            if (Registering != null)
            {
                Registering(this);
            }
        }

        protected virtual void OnDeregistering()
        {
            if (Deregistering != null)
            {
                Deregistering(this);
            }
        }

        /// <summary>
        /// Items this user will accept.
        /// </summary>
        public abstract List<InventoryItem> DesiredItems();
    }
