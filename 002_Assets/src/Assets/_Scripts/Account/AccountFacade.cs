/*
 * Lazily created single instance that builds each account facade once and exposes it through an
 * interface-typed property.
 */
using UnityEngine;
using Sweet.AdventureFramework.Store;
using Sweet.AdventureFramework.Backend;
using Assets.Services;
using AdventureFrameworkDataContract;
using FB = Facebook;

namespace Assets.Account
{
	public class Account
	{
		private static Account instance;

		public static Account Instance {
			get {
				if (instance == null) {
					instance = new Account ();
				}return instance;
			}
		}

		public Account ()
		{
			this.User = new LocalUser ();
			this.LevelStats = new LevelStats ();
			this.Facebook  = new FacebookFacade();
			Shop = new ShopFacade();
			this.Gifting = new GiftingFacade ();

			// ShopManager.Init runs after ShopFacade is constructed, so the facade's event
			// handlers are already subscribed when the manager starts.
			ShopManager.Init();
		}

		public IUser User { get; private set; }

		public ILevelStats LevelStats { get; private set; }

		public IFacebookFacade Facebook { get; private set; }

		public IShop Shop { get; private set; }

		public IGiftingFacade Gifting { get; private set; }
	}
}
