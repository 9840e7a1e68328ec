// Stand-in for the game's server: the route table, its small handlers and the price, coin-pack and recipe tables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Backend
{
	public partial class Server
	{
		const int StartCoins = 20, MaxLives = 5, MinutesPerLife = 20, CoinsPerNewFriend = 10, RewardCoins = 25;
		static readonly Dictionary<int, int> StartBoosts = new Dictionary<int, int> { { 22, 3 }, { 20, 3 }, { 21, 3 }, { 23, 3 }, { 6, 1 }, { 5, 1 }, { 7, 1 } };
		// shop/PurchaseItem prices by the ItemId the game posts (ShopManager: 30 one life, 34 full lives, 300-303 other items).
		static readonly Dictionary<int, int> ItemPrices = new Dictionary<int, int> { { 30, 3 }, { 34, 9 }, { 300, 5 }, { 301, 10 }, { 302, 15 }, { 303, 20 } };
		static readonly Dictionary<string, int> CoinPacks = new Dictionary<string, int>
		{
			{ "candybandit.coins.10", 10 }, { "candybandit.coins.55", 55 }, { "candybandit.coins.110", 110 }, { "candybandit.coins.260", 260 }, { "candybandit.coins.510", 510 },
		};
		// Recipes.cs: type -> ingredients (150 chocolate bar, 151 cherry, 152 sugar bowl), booster won, baking time, coins to finish now.
		static readonly Dictionary<int, (Dictionary<int, int> Needs, int Booster, int Seconds, int FinishCost)> RecipeTable = new Dictionary<int, (Dictionary<int, int>, int, int, int)>
		{
			{ 1, (new Dictionary<int, int> { { 152, 3 } }, 7, 3600, 5) },
			{ 2, (new Dictionary<int, int> { { 152, 3 }, { 151, 2 } }, 5, 7200, 10) },
			{ 3, (new Dictionary<int, int> { { 152, 3 }, { 151, 2 }, { 150, 1 } }, 6, 14400, 10) },
		};

		void AddRoutes()
		{
			routes["User/AuthenticateMobileUser"] = c => Auth(c.State.Users.FirstOrDefault(u => u.DeviceId == c.Str("UniqueId") && string.IsNullOrEmpty(u.FacebookId))
				?? c.State.Users.FirstOrDefault(u => u.DeviceId == c.Str("UniqueId")) ?? NewUser(c.State, c.Str("UniqueId"), null));
			routes["User/AuthenticateFacebookMobileUser"] = c => c.Str("AccessToken") == "" ? new Reply(401, new { Error = "InvalidAccessToken" })
				: Auth(c.State.Users.FirstOrDefault(u => u.FacebookId == c.Str("FacebookId")) ?? LinkDevice(c) ?? NewUser(c.State, c.Str("UniqueId"), c.Str("FacebookId")));
			routes["User/AuthenticateFacebookUser"] = c => c.Str("AccessToken") == "" ? new Reply(401, new { Error = "InvalidAccessToken" })
				: Auth(c.State.Users.FirstOrDefault(u => u.FacebookId == c.Str("UniqueId")) ?? NewUser(c.State, null, c.Str("UniqueId")));
			routes["User/GetUserInfo"] = c => UserInfo(c.User);
			routes["User/ClaimDailyBonus"] = ClaimDailyBonus;
			routes["User/DisconnectFacebookMobileUser"] = c => { c.User.FacebookId = null; return new { }; };
			routes["User/DeleteUser"] = c =>
			{
				c.State.Users.Remove(c.User);
				c.State.Gifts.RemoveAll(g => g.To == c.User.UserId || g.From == c.User.UserId);
				c.State.Requests.RemoveAll(g => g.To == c.User.UserId || g.From == c.User.UserId);
				return new { };
			};

			routes["level/GetLevelStats"] = c => new { Levels = c.User.Levels.OrderBy(l => l.Key).Select(l => new { LevelNumber = l.Key, l.Value.Highscore, StarsUnlocked = l.Value.Stars }) };
			routes["level/UpdateLevelScore"] = UpdateLevelScore;
			routes["level/GetFriendsLevelStats"] = c => new { Levels = FriendScores(c, c.Int("Level")) };
			routes["level/GetAllFriendsLevelStats"] = c => new { Levels = FriendScores(c, 0) };

			routes["Social/GetFriendsInfoFacebook"] = GetFriendsInfo;
			routes["Social/GetPendingGifts"] = c => new { Gifts = c.State.Gifts.Where(g => g.To == c.User.UserId).ToList() };
			routes["Social/SendGift"] = c => Send(c, c.State.Gifts, c.Int("GiftType"), c.Int("GiftValue"));
			routes["Social/AssignTemplateGift"] = c =>
			{
				var template = c.State.Gifts.FirstOrDefault(g => g.GiftId == c.Long("GiftId"));
				return template == null ? new Reply(404, new { Error = "NoSuchGift" }) : Send(c, c.State.Gifts, template.GiftType, template.GiftValue);
			};
			routes["Social/AcceptGift"] = AcceptGift;
			routes["Social/GetPendingRequests"] = c =>
			{
				var mine = c.State.Requests.Where(g => g.To == c.User.UserId).ToList();
				c.State.Requests.RemoveAll(mine.Contains);
				return new { Gifts = mine };
			};
			routes["Social/SendRequest"] = c => Send(c, c.State.Requests, c.Int("GiftType"), c.Int("GiftValue"));

			routes["shop/PurchaseItem"] = PurchaseItem;
			foreach (string network in new[] { "Google", "Sweet" })
			{
				routes["shop/PurchaseCoins" + network] = PurchaseCoins;
				routes["shop/RewardCoins" + network] = RewardCoinsRoute;
			}

			routes["Crafting/GetRecipies"] = c => new { Recipies = Recipes(c.State, c.User) };
			routes["Crafting/CraftRecipie"] = CraftRecipe;
			routes["Crafting/FinishRecipieV2"] = c => FinishRecipe(c, true);
			routes["Crafting/CollectRecipie"] = c => FinishRecipe(c, false);

			routes["lateupload/UnlockBody"] = c => new { AvatarId = c.User.AvatarBody = c.Int("Body") };
			routes["lateupload/UnlockHead"] = c => new { AvatarId = c.User.AvatarHead = c.Int("Head") };
			routes["lateupload/UpdateTexture"] = c => new { AvatarId = c.User.NewFriends = c.User.AvatarTexture = c.Int("Texture") };
			routes["lateupload/UpdateBoosts"] = c => new { BoostId = c.Int("BoostId"), Amount = AddBoost(c.User, c.Int("BoostId"), c.Int("Amount")) };
			routes["lateupload/ConsumeCoins"] = c =>
			{
				if (c.State.Transactions.Add("coins:" + c.Str("TransactionId")))
				{
					c.User.Coins = Math.Max(0, c.User.Coins - c.Int("Amount"));
				}
				return new { TransactionId = c.Str("TransactionId"), Amount = c.User.Coins };
			};
		}

		// --- users ---

		static User NewUser(State state, string device, string facebookId)
		{
			var user = new User { UserId = state.NextId++, Token = Guid.NewGuid().ToString("N"), DeviceId = device, FacebookId = facebookId, Coins = StartCoins, LifeTime = DateTime.UtcNow };
			user.ABVariant = user.UserId % 2 == 0 ? "a" : "b";
			user.Boosts = new Dictionary<int, int>(StartBoosts);
			state.Users.Add(user);
			return user;
		}

		static User LinkDevice(Call c)
		{
			var user = c.State.Users.FirstOrDefault(u => u.DeviceId == c.Str("UniqueId") && string.IsNullOrEmpty(u.FacebookId));
			if (user != null)
			{
				user.FacebookId = c.Str("FacebookId");
			}
			return user;
		}

		static object Auth(User user)
		{
			return new { Token = user.Token, user.UserId, ShouldRefreshLives = "false" };
		}

		static object UserInfo(User u)
		{
			RegenerateLives(u);
			return new
			{
				u.UserId, u.Name, FacebookId = u.FacebookId ?? "", u.Coins,
				u.Lives, SecondsToNextLife = u.Lives >= MaxLives ? 0 : (int)(u.LifeTime.AddMinutes(MinutesPerLife) - DateTime.UtcNow).TotalSeconds,
				UnlimitedLifeSeconds = Math.Max(0, (int)(u.UnlimitedLifeUntil - DateTime.UtcNow).TotalSeconds),
				u.CurrentLevel, LevelNumber = u.CurrentLevel, u.MaxWorldUnlocked,
				DailyBonus = DailyBonusDay(u), u.FlowerDust, SecondaryCurrency = u.FlowerDust,
				u.AvatarHead, u.AvatarBody, u.AvatarTexture, u.AvatarExtra, u.NewFriends, PlayingFriends = u.KnownFriends,
				u.ABVariant, u.AndroidPushToken,
				Boosts = u.Boosts.Select(b => new { BoostId = b.Key, Amount = b.Value }),
			};
		}

		static void RegenerateLives(User u)
		{
			while (u.Lives < MaxLives && DateTime.UtcNow >= u.LifeTime.AddMinutes(MinutesPerLife))
			{
				u.Lives++;
				u.LifeTime = u.LifeTime.AddMinutes(MinutesPerLife);
			}
			if (u.Lives >= MaxLives)
			{
				u.LifeTime = DateTime.UtcNow;
			}
		}

		static void AddLives(User u, int lives)
		{
			RegenerateLives(u);
			u.Lives = Math.Min(MaxLives, u.Lives + lives);
		}

		static int AddBoost(User u, int boost, int amount)
		{
			u.Boosts.TryGetValue(boost, out int have);
			return u.Boosts[boost] = Math.Max(0, have + amount);
		}

		// The day of the daily bonus that may be claimed now (1..5, one more for each day in a row), 0 if claimed today.
		static int DailyBonusDay(User u)
		{
			DateTime today = DateTime.UtcNow.Date;
			if (u.LastClaim.Date == today)
			{
				return 0;
			}
			return u.LastClaim.Date == today.AddDays(-1) ? Math.Min(5, u.DailyBonusDay + 1) : 1;
		}

		static object ClaimDailyBonus(Call c)
		{
			int day = DailyBonusDay(c.User);
			if (day == 0)
			{
				return new Reply(400, new { Error = "AlreadyClaimed" });
			}
			c.User.DailyBonusDay = day;
			c.User.LastClaim = DateTime.UtcNow;
			return new { Day = day, DailyBonus = 0 };
		}

		// --- levels and friends ---

		static object UpdateLevelScore(Call c)
		{
			User u = c.User;
			int level = c.Int("Level"), stars = c.Int("Stars");
			u.Levels.TryGetValue(level, out var score);
			u.Levels[level] = score = score ?? new LevelScore();
			score.Highscore = Math.Max(score.Highscore, c.Int("Score"));
			score.Stars = Math.Max(score.Stars, stars);
			if (stars > 0 && level > u.CurrentLevel)
			{
				u.CurrentLevel = level;
				u.MaxWorldUnlocked = level / 10 + 1;
			}
			u.FlowerDust += c.Int("Dust");
			return UserInfo(u);
		}

		static IEnumerable<User> Friends(Call c)
		{
			var ids = c.List("FriendsId") ?? c.User.Friends;
			return c.State.Users.Where(u => u != c.User && !string.IsNullOrEmpty(u.FacebookId) && ids.Contains(u.FacebookId));
		}

		// Scores of the user and the friends on one level (0: all levels), by level then best score first.
		static List<object> FriendScores(Call c, int level)
		{
			return Friends(c).Append(c.User)
				.SelectMany(u => u.Levels.Where(l => level == 0 || l.Key == level).Select(l => new { u.UserId, LevelNumber = l.Key, l.Value.Highscore, StarsUnlocked = l.Value.Stars }))
				.OrderBy(s => s.LevelNumber).ThenByDescending(s => s.Highscore).Cast<object>().ToList();
		}

		static object GetFriendsInfo(Call c)
		{
			c.User.Friends = c.List("FriendsId") ?? new List<string>();
			var friends = Friends(c).ToList();
			if (friends.Count > c.User.KnownFriends)
			{
				c.User.NewFriends += CoinsPerNewFriend * (friends.Count - c.User.KnownFriends);
			}
			c.User.KnownFriends = friends.Count;
			return new
			{
				Friends = friends.Select(f => new
				{
					f.UserId, f.FacebookId, f.Name, LevelNumber = f.CurrentLevel, f.FlowerDust, f.AvatarTexture, f.AvatarHead, f.AvatarBody, f.AvatarExtra,
				}),
			};
		}

		// --- gifts and requests (GiftTypes: 1 flower dust, 2 lives, 3 extra moves, 4 body, 5 head) ---

		static object Send(Call c, List<Gift> list, int type, int value)
		{
			long to = c.Long("Recipient");
			if (!c.State.Users.Any(u => u.UserId == to))
			{
				return new Reply(404, new { Error = "NoSuchRecipient" });
			}
			var gift = new Gift { GiftId = c.State.NextId++, From = c.User.UserId, To = to, GiftType = type, GiftValue = value };
			list.Add(gift);
			return new { gift.GiftId };
		}

		static object AcceptGift(Call c)
		{
			var gift = c.State.Gifts.FirstOrDefault(g => g.GiftId == c.Long("GiftId") && g.To == c.User.UserId);
			if (gift == null)
			{
				return new Reply(404, new { Error = "NoSuchGift", GiftType = 0, GiftValue = 0 });
			}
			c.State.Gifts.Remove(gift);
			if (gift.GiftType == 1) c.User.FlowerDust += gift.GiftValue;
			if (gift.GiftType == 2) AddLives(c.User, gift.GiftValue);
			if (gift.GiftType == 3) AddBoost(c.User, 20, gift.GiftValue);
			return new { gift.GiftId, gift.GiftType, gift.GiftValue };
		}

		// --- shop ---

		static object PurchaseItem(Call c)
		{
			User u = c.User;
			int item = c.Int("ItemId");
			if (!ItemPrices.TryGetValue(item, out int price))
			{
				return new Reply(400, new { u.Coins, ResponseValue = -1, Error = "NoSuchItem" });
			}
			if (u.Coins < price)
			{
				return new Reply(400, new { u.Coins, ResponseValue = -1, Error = "NotEnoughCoins" });
			}
			u.Coins -= price;
			if (item == 30) AddLives(u, 1);
			if (item == 34) AddLives(u, MaxLives);
			return new { u.Coins, ResponseValue = 1 };
		}

		// A bought coin pack: product id, order id and purchase token must be given, and each order counts once.
		static object PurchaseCoins(Call c)
		{
			User u = c.User;
			string order = c.Str("TransactionId");
			if (!CoinPacks.TryGetValue(c.Str("ItemId"), out int coins) || order == "" || c.Str("ReceiptData") == "")
			{
				return new Reply(402, new { u.Coins, ResponseValue = -1, TransactionId = order, Error = "PurchaseNotVerified" });
			}
			if (!c.State.Transactions.Add("order:" + order))
			{
				return new Reply(409, new { u.Coins, ResponseValue = -1, TransactionId = order, Error = "DuplicateTransactionException" });
			}
			u.Coins += coins;
			return new { u.Coins, ResponseValue = coins, TransactionId = order };
		}

		// A coin reward ("candybandit.reward.NN"): the gem seed / failed-level reward, or the coins waiting for new playing friends.
		static object RewardCoinsRoute(Call c)
		{
			User u = c.User;
			string id = c.Str("ItemId"), order = c.Str("TransactionId");
			int.TryParse(id.StartsWith("candybandit.reward.") ? id.Substring("candybandit.reward.".Length) : "", out int coins);
			if (coins <= 0 || (coins != RewardCoins && coins != u.NewFriends))
			{
				return new Reply(400, new { u.Coins, ResponseValue = -1, TransactionId = order, Error = "NoSuchReward" });
			}
			if (order != "" && !c.State.Transactions.Add("order:" + order))
			{
				return new Reply(409, new { u.Coins, ResponseValue = -1, TransactionId = order, Error = "DuplicateTransactionException" });
			}
			u.Coins += coins;
			return new { u.Coins, ResponseValue = coins, TransactionId = order };
		}

		// --- crafting: two recipe slots per user ---

		static List<RecipeSlot> Slots(State state, User u)
		{
			while (u.Recipes.Count < 2)
			{
				u.Recipes.Add(new RecipeSlot { Id = state.NextId++, Type = u.Recipes.Count + 1 });
			}
			return u.Recipes;
		}

		static List<object> Recipes(State state, User u)
		{
			return Slots(state, u).Select(r => (object)new
			{
				RecipieId = r.Id, RecipieType = r.Type,
				TimeLeftUntilFinished = r.Finish == null ? (int?)null : DateTime.UtcNow >= r.Finish ? -1 : (int)Math.Ceiling((r.Finish.Value - DateTime.UtcNow).TotalSeconds),
			}).ToList();
		}

		static object CraftRecipe(Call c)
		{
			var slot = Slots(c.State, c.User).FirstOrDefault(r => r.Id == c.Long("RecipieId"));
			if (slot == null || slot.Finish != null)
			{
				return new Reply(400, new { Error = "NotIdle" });
			}
			var recipe = RecipeTable[slot.Type];
			if (recipe.Needs.Any(n => !c.User.Boosts.TryGetValue(n.Key, out int have) || have < n.Value))
			{
				return new Reply(400, new { Error = "NotEnoughIngredients" });
			}
			foreach (var n in recipe.Needs)
			{
				AddBoost(c.User, n.Key, -n.Value);
			}
			slot.Finish = DateTime.UtcNow.AddSeconds(recipe.Seconds);
			return new { RecipieId = slot.Id, TimeLeftUntilFinished = recipe.Seconds };
		}

		// FinishRecipieV2 ends the baking now for coins; CollectRecipie takes a recipe whose time is up. Either gives the booster and a new recipe.
		static object FinishRecipe(Call c, bool pay)
		{
			var slots = Slots(c.State, c.User);
			var slot = slots.FirstOrDefault(r => r.Id == c.Long("RecipieId"));
			if (slot == null || slot.Finish == null || (!pay && DateTime.UtcNow < slot.Finish))
			{
				return new Reply(400, new { c.User.Coins, Error = "NotBaking" });
			}
			var recipe = RecipeTable[slot.Type];
			if (pay && DateTime.UtcNow < slot.Finish)
			{
				if (c.User.Coins < recipe.FinishCost)
				{
					return new Reply(400, new { c.User.Coins, Error = "NotEnoughCoins" });
				}
				c.User.Coins -= recipe.FinishCost;
			}
			AddBoost(c.User, recipe.Booster, 1);
			int other = slots.First(r => r != slot).Type;
			int type = slot.Type % 3 + 1;
			slots[slots.IndexOf(slot)] = new RecipeSlot { Id = c.State.NextId++, Type = type == other ? type % 3 + 1 : type };
			return new { c.User.Coins, Recipies = Recipes(c.State, c.User) };
		}
	}
}
