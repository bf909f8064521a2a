/*
 * Runs a ranking screen filled from Facebook Graph scores. Entering the ranking scene creates the
 * renderer and waits for the scene transition and the mask animation. It then logs in with read
 * permissions and then publish permissions, publishes the player's best score if needed, fetches
 * the app's score list and fills the renderer with entries and portraits before revealing it.
 * Leaving the scene unbinds handlers, replays the mask and closes the renderer. The fields
 * needPublishScore, needRefreshScore and needHandleError are shared across these callbacks to
 * order the score post before the list fetch and to keep errors to one modal at a time.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// A pair of ints compared by value: Equals, GetHashCode and both operators use only X and Y, so
/// two distinct instances with the same coordinates count as equal as keys in sets or dictionaries.
/// </summary>
[System.Serializable]
public class Index : System.IEquatable<Index> {

	public int X;
	public int Y;

	public Index(int x, int y) {
		X = x;
		Y = y;
	}

	public bool Equals(Index index) {
		if(ReferenceEquals(index, null)) {
			return false;
		}
		return (this.X == index.X && this.Y == index.Y);
	}

	public override bool Equals(object obj) {
		if(obj == null) {
			return false;
		}
		Index index = obj as Index;
		if(ReferenceEquals(index, null)) {
			return false;
		}
		return Equals(index);
	}

	/// <summary>
	/// unchecked lets X * 397 wrap on overflow instead of throwing. For example, X = 1 and Y = 2
	/// gives 397 ^ 2 = 399.
	/// </summary>
	public override int GetHashCode() {
		unchecked {
			return (X * 397) ^ Y;
		}
	}

	/// <summary>
	/// The reference check makes two nulls equal. The null check that follows keeps Equals from
	/// being called when exactly one side is null.
	/// </summary>
	public static bool operator ==(Index lIndex, Index rIndex) {
		if(ReferenceEquals(lIndex, rIndex)) {
			return true;
		}
		if(ReferenceEquals(lIndex, null) || ReferenceEquals(rIndex, null)) {
			return false;
		}
		return lIndex.Equals(rIndex);
	}

	public static bool operator !=(Index lIndex, Index rIndex) {
		return !(lIndex == rIndex);
	}
}

public class RankingController : MonoBehaviour {

	/// <summary>
	/// Used as the limit in the app scores query.
	/// </summary>
	[SerializeField]
	protected int facebookFetchSize;
	/// <summary>
	/// Used as both the width and the height of requested portraits.
	/// </summary>
	[SerializeField]
	protected int facebookImageSize;
	/// <summary>
	/// Seconds between network checks while a Graph request is waiting.
	/// </summary>
	[SerializeField]
	protected float facebookRequestTimeout;

	[SerializeField]
	protected Camera mainGameCamera;
	[SerializeField]
	protected GameObject mainInterfaceContainer;

	/// <summary>
	/// While true, close and escape handlers may be bound and an error modal may open. It is false
	/// while an error modal is showing.
	/// </summary>
	protected bool needHandleError;
	/// <summary>
	/// Marks that the best score still has to be posted once publish permissions are granted.
	/// </summary>
	protected bool needPublishScore;
	/// <summary>
	/// Stays true while a score post is pending. The score list fetch waits until it turns false.
	/// </summary>
	protected bool needRefreshScore;

	protected RankingSceneRenderer rankingSceneRenderer;
	/// <summary>
	/// Portrait textures keyed by user id, kept across visits so each user's picture is requested
	/// at most once after a successful load.
	/// </summary>
	protected Dictionary<string, Texture> facebookImageCache;

	public void Awake() {
		needHandleError = true;
		needPublishScore = true;
		needRefreshScore = true;
		facebookImageCache = new Dictionary<string, Texture>();
	}

	public void Start() {
		// If the player is already logged in, the score is posted right away; otherwise posting is
		// deferred to OnLoginWithPublishPermissions. The chain skips one frame, waits for the
		// transition to end and the mask to open, then binds handlers and starts the login.
		Manager<SceneManager>.Instance.OnEnter(Scene.Ranking, delegate(bool entering) {

			this.rankingSceneRenderer = Manager<ResourceManager>.Instance.Load<RankingSceneRenderer>().Create(this.mainInterfaceContainer, this.mainGameCamera);

			if(Manager<AnalyticsManager>.Instance.IsFacebookLogin()) {
				PostUserScore();
			}
			else {
				needPublishScore = true;
			}

			StartCoroutine(Coroutine.Chain(this,
				Coroutine.Skip(1),

				Coroutine.Until(delegate {
					return Manager<SceneManager>.Instance.IsTransiting;
				}, false),

				Coroutine.WaitForAnimator(Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Open()),

				Coroutine.Do(delegate {
					// The renderer check covers the case where the scene was already left and the
					// renderer cleared. The flag check keeps these handlers from being bound while
					// an error modal is showing.
					if(needHandleError && rankingSceneRenderer) {
						Manager<EventManager>.Instance.OnEscapeAction(delegate {
							Manager<SceneManager>.Instance.Leave();
						});
						this.rankingSceneRenderer.BindCloseHandler(delegate {
							Manager<SceneManager>.Instance.Leave();
						});
					}
				}),

				Coroutine.Do(delegate {
					if(!Manager<AnalyticsManager>.Instance.IsFacebookLogin()) {
						FB.LogInWithReadPermissions(new List<string>() { "user_friends" }, OnLoginWithReadPermissions);
					}
					else {
						// Passing null stands in for the login callback when a session already
						// exists.
						OnLoginWithReadPermissions(null);
					}
				})
			));
		});

		Manager<SceneManager>.Instance.OnLeave(Scene.Ranking, delegate(bool leaving) {
			if(rankingSceneRenderer) {
				rankingSceneRenderer.Unbind();
			}
			Manager<EventManager>.Instance.OnEscapeAction(null);

			StartCoroutine(Coroutine.Chain(this,
				Coroutine.Do(delegate {
					Manager<SceneManager>.Instance.BeginTransition();
				}),

				Coroutine.WaitForAnimator(Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Open()),

				Coroutine.Do(delegate {
					Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Close();

					if(rankingSceneRenderer) {
						rankingSceneRenderer.Close();
						rankingSceneRenderer = null;
					}

					Manager<SceneManager>.Instance.EndTransition();
					// Comes last so it also stops pending request polls that belong to this visit.
					StopAllCoroutines();
				})
			));
		});
	}

	/// <summary>
	/// Final step once the score data is loaded: shows and refreshes the list, then closes the mask
	/// to reveal it.
	/// </summary>
	protected void OpenRankingRenderer() {
		rankingSceneRenderer.Open();
		rankingSceneRenderer.Refresh();
		Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Close();
	}

	/// <summary>
	/// Posts only when Facebook holds no score or a lower one. For example, a stored 120 against a
	/// best of 150 posts 150, while a stored 150 clears both flags without posting.
	/// needRefreshScore is set first so the list fetch waits for this decision.
	/// </summary>
	protected void PostUserScore() {
		ulong score = Manager<DataManager>.Instance.HighestScore;

		needRefreshScore = true;
		FacebookRequestGet("/me/scores", delegate(IGraphResult result) {
			object entryVal;
			List<object> entryList = new List<object>();
			if(result.ResultDictionary.TryGetValue("data", out entryVal)) {
				entryList = (List<object>)entryVal;
			}

			if(entryList.Count == 0 || ExtractScoreFromEntry((Dictionary<string, object>)entryList.First()) < score) {
				Dictionary<string, string> postData = new Dictionary<string, string>() {
					{ "score", score.ToString() }
				};
				FacebookRequestPost("/me/scores", OnPostScore, postData);
			}
			else {
				needRefreshScore = false;
				needPublishScore = false;
			}
		});
	}

	public delegate void UserScoreHandler();

	/// <summary>
	/// Used when the player is missing from the fetched list. It fills the user row from the first
	/// entry, if any, and calls the callback either way.
	/// </summary>
	protected void GetUserScore(UserScoreHandler callback) {
		FacebookRequestGet(string.Format("/me/scores"), delegate(IGraphResult result) {
			object entryVal;
			List<object> entryList = new List<object>();
			if(result.ResultDictionary.TryGetValue("data", out entryVal)) {
				entryList = (List<object>)entryVal;
			}

			if(entryList.Any()) {
				ProcessScoreItem(entryList.First(), false);
			}

			callback();
		});
	}

	public delegate void LoadImageHandler(Texture texture);

	/// <summary>
	/// The handler runs only when a texture came back; otherwise the call is just logged.
	/// </summary>
	protected void LoadImageFromUserId(string uid, LoadImageHandler handler) {
		FacebookRequestGet(string.Format("/{0}/picture?width={1}&height={2}&type=square", uid, facebookImageSize, facebookImageSize), delegate(IGraphResult result) {
			if(result.Texture != null) {
				handler(result.Texture);
			}
			else {
				Debug.Log("LoadImageFromUserId: No Texture returned");
			}
		});
	}

	/// <summary>
	/// When logged in, it asks for publish_actions after a 0.5 s delay unless that permission is
	/// already granted. When not logged in and the network is reachable, it reports the login
	/// error. When the network is unreachable, CheckNetworkAvailability has already reported the
	/// error.
	/// </summary>
	protected void OnLoginWithReadPermissions(ILoginResult result) {
		if(Manager<AnalyticsManager>.Instance.IsFacebookLogin()) {
			AccessToken token = AccessToken.CurrentAccessToken;
			if(!token.Permissions.Contains("publish_actions")) {
				StartCoroutine(Coroutine.Chain(this,
					Coroutine.Delayed(delegate {
					}, 0.5f),

					Coroutine.Do(delegate {
						FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, OnLoginWithPublishPermissions);
					})
				));
			}
			else {
				OnLoginWithPublishPermissions(result);
			}
		}
		else if(CheckNetworkAvailability()) {
			if(result != null && result.Error != null) {
				OnFacebookError(result.Error);
			}
			else {
				OnFacebookError("Unknown");
			}
		}
	}

	protected void OnLoginWithPublishPermissions(ILoginResult result) {
		if(Manager<AnalyticsManager>.Instance.IsFacebookLogin()) {
			if(needPublishScore) {
				PostUserScore();
			}

			// The list is requested only after any score post has finished, so it can include the
			// new score.
			StartCoroutine(Coroutine.Chain(this,
				Coroutine.Until(delegate {
					return needRefreshScore;
				}, false),

				Coroutine.Do(delegate {
					FacebookRequestGet(string.Format("/app/scores?fields=score,user.limit({0})", facebookFetchSize), OnGetScores);
				})
			));
		}
		else {
			if(result != null && result.Error != null) {
				OnFacebookError(result.Error);
			}
			else {
				OnFacebookError("Unknown");
			}
		}
	}

	/// <summary>
	/// The renderer is reset to the entry count before entries are added. If the current user id is
	/// not among them, the player's own score is fetched before the list is shown.
	/// </summary>
	protected void OnGetScores(IGraphResult result) {
		object entryVal;
		List<object> entryList = new List<object>();
		if(result.ResultDictionary.TryGetValue("data", out entryVal)) {
			entryList = (List<object>)entryVal;
		}

		rankingSceneRenderer.Reset(entryList.Count);
		foreach(object entry in entryList) {
			ProcessScoreItem(entry, true);
		}

		if(!rankingSceneRenderer.IsEntityExists(AccessToken.CurrentAccessToken.UserId)) {
			GetUserScore(OpenRankingRenderer);
		}
		else {
			OpenRankingRenderer();
		}
	}

	protected void OnPostScore(IGraphResult result) {
		needRefreshScore = false;
		needPublishScore = false;
	}

	/// <summary>
	/// Every error is logged, but a modal appears only while needHandleError is true. Its action
	/// logs out and re-arms the flag, and closing the modal leaves the scene.
	/// </summary>
	protected void OnFacebookError(string error) {
		Debug.LogError(error);
		if(needHandleError) {
			needHandleError = false;

			ModalWindowRenderer mwr = ModalWindowHelper.Open<MessageWindowRenderer>(
				Manager<ResourceManager>.Instance.Load<MessageWindowRenderer>().Setup(
					MessageWindowRenderer.Content.Facebook,
					delegate {
						FB.LogOut();
						needHandleError = true;
					},
					mainInterfaceContainer, mainGameCamera
				)
			);

			mwr.OnCloseRenderer += delegate {
				Manager<SceneManager>.Instance.Leave();
			};
		}
	}

	/// <summary>
	/// Returns false and reports "No network!" when the device reports no reachability.
	/// </summary>
	protected bool CheckNetworkAvailability() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			OnFacebookError("No network!");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Starts the call, then polls every frame until the callback runs. Each time the deadline
	/// passes, the network is checked. The deadline moves forward only while the network is
	/// reachable, so when offline the check repeats on every poll. Errors and cancellations go to
	/// OnFacebookError instead of the callback.
	/// </summary>
	protected void FacebookRequestGet(string query, FacebookDelegate<IGraphResult> callback = null) {
		bool finished = false;
		float nextRequestTimeout = Time.time + facebookRequestTimeout;

		StartCoroutine(Coroutine.Chain(this,
			Coroutine.Do(delegate() {
				FB.API(query, HttpMethod.GET, delegate(IGraphResult result) {
					finished = true;
					if(result.Error != null || result.Cancelled) {
						OnFacebookError(result.Error);
					}
					else {
						callback(result);
					}
				});
			}),

			Coroutine.Until(delegate {
				if(Time.time > nextRequestTimeout && CheckNetworkAvailability()) {
					nextRequestTimeout += facebookRequestTimeout;
				}
				return finished;
			}, true)
		));
	}

	/// <summary>
	/// Same polling and error routing as FacebookRequestGet, but sends data with a POST.
	/// </summary>
	protected void FacebookRequestPost(string query, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> data = null) {
		bool finished = false;
		float nextRequestTimeout = Time.time + facebookRequestTimeout;

		StartCoroutine(Coroutine.Chain(this,
			Coroutine.Do(delegate() {
				FB.API(query, HttpMethod.POST, delegate(IGraphResult result) {
					finished = true;
					if(result.Error != null || result.Cancelled) {
						OnFacebookError(result.Error);
					}
					else {
						callback(result);
					}
				}, data);
			}),

			Coroutine.Until(delegate {
				if(Time.time > nextRequestTimeout && CheckNetworkAvailability()) {
					nextRequestTimeout += facebookRequestTimeout;
				}
				return finished;
			}, true)
		));
	}

	/// <summary>
	/// Entries without a "user" key are skipped. isInPlace adds a list row flagged when it is the
	/// current player; otherwise it sets the separate user row. The portrait comes from the cache
	/// or is loaded and then cached.
	/// </summary>
	protected void ProcessScoreItem(object item, bool isInPlace) {
		Dictionary<string, object> entry = (Dictionary<string, object>)item;
		if(!entry.ContainsKey("user")) {
			return;
		}

		string uid = ExtractUserIdFromEntry(entry);
		uint score = ExtractScoreFromEntry(entry);
		string uname = ExtractUserNameFromEntry(entry);

		if(isInPlace) {
			rankingSceneRenderer.AddScoreEntity(uid, uname, score, (uid == AccessToken.CurrentAccessToken.UserId));
		}
		else {
			rankingSceneRenderer.SetUserEntity(uid, uname, score);
		}

		if(facebookImageCache.ContainsKey(uid)) {
			rankingSceneRenderer.RefreshPortraitImage(uid, facebookImageCache[uid]);
		}
		else {
			LoadImageFromUserId(uid, delegate(Texture texture) {
				if(texture != null) {
					facebookImageCache[uid] = texture;
					rankingSceneRenderer.RefreshPortraitImage(uid, texture);
				}
			});
		}
	}

	protected string ExtractUserIdFromEntry(Dictionary<string, object> entry) {
		return (string)((Dictionary<string, object>)entry["user"])["id"];
	}

	protected string ExtractUserNameFromEntry(Dictionary<string, object> entry) {
		return (string)((Dictionary<string, object>)entry["user"])["name"];
	}

	/// <summary>
	/// Convert.ToUInt32 accepts whatever numeric type the parsed JSON holds, and throws
	/// OverflowException for negative or oversized values.
	/// </summary>
	protected uint ExtractScoreFromEntry(Dictionary<string, object> entry) {
		return System.Convert.ToUInt32(entry["score"]);
	}
}
