/*
 * Keeps the player's saved model specifications as one list persisted through DataManager at a
 * single path. The list is loaded lazily on first access and rewritten in full after every add,
 * delete or replace. The current ship is tracked alongside it, and its list index is stored in
 * PlayerPrefs under "current_ship". deleteAll removes the stored list and clears both caches.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class StoredSpecificationsManager {
	private const bool IF_NONE_PICK_NEAREST = true;

	public StoredSpecificationsManager () {
	}

	public ModelSpecification currentShip {
		get {
			// With no cached ship and a nonempty list, the last model is chosen, and the hangar is
			// flagged if the saved index differs. E.g. three models with a saved index of 0 select
			// index 2 and set FromGaragePending.
			if(_currentShip == null && userModelSpecifications.Count != 0) {
				// Note: Back in the day if no user models existed currentShip was set to null. Apparently it is now supposed to be possible to return saved models in order, so we wish to return the most recent model
				int savedIndex = UnityEngine.PlayerPrefs.HasKey("current_ship") ? UnityEngine.PlayerPrefs.GetInt("current_ship") : userModelSpecifications.Count - 1;
				int index = UnityEngine.Mathf.Max(0, userModelSpecifications.Count - 1);
				_currentShip = userModelSpecifications.Skip(index).FirstOrDefault();
				if(_currentShip != null && index != savedIndex)
					Hangar.FromGaragePending = true;
			}
			return _currentShip;
		}
		set {
			// A value that is not in the list is stored as -1.
			UnityEngine.PlayerPrefs.SetInt("current_ship", userModelSpecifications.IndexOf(value));
			_currentShip = value;
		}
	}

	public int currentShipIndex {
		// Returns -1 when there is no current ship or it is no longer in the list.
		get { return userModelSpecifications.IndexOf(currentShip); }
		set {
			// Only the upper bound is checked; values at or above Count are logged and ignored.
			if(value >= userModelSpecifications.Count) {
				UnityEngine.Debug.LogWarning("StoredSpecificationManager: set current ship index (" + value + ") can't be out of bounds ( 0," + userModelSpecifications.Count + ")");
				return;
			}
			currentShip = userModelSpecifications[value];
		}
	}

	public List<ModelSpecification> userModelSpecifications {
		get {
			if(_userModelSpecifications == null) {
				var spec = DataManager.loadEntityAtPath<List<ModelSpecification>>(userModelSpecificationsKey);
				// A null load result becomes an empty list, so callers never get null here.
				_userModelSpecifications = spec ?? new List<ModelSpecification>();
			}
			return _userModelSpecifications;
		}
		set {
			_userModelSpecifications = value;
		}
	}

	public void addUserModelSpecification(ModelSpecification specification) {
		// Rotation is reset to identity before the specification is stored.
		specification.rotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
		userModelSpecifications.Add(specification);
		DataManager.saveEntityAtPath<List<ModelSpecification>>(userModelSpecifications, userModelSpecificationsKey);
	}

	public void deleteUserModelSpecification(ModelSpecification specification) {
		userModelSpecifications.Remove(specification);
		DataManager.saveEntityAtPath<List<ModelSpecification>>(userModelSpecifications, userModelSpecificationsKey);
	}

	public void deleteUserModelSpecification(int index) {
		if(index >= userModelSpecifications.Count) {
			UnityEngine.Debug.LogWarning("GameStateManager: can't remove because index (" + index + ") is bigger than saved count (" + userModelSpecifications.Count + ")");
			return;
		}
		userModelSpecifications.Remove(userModelSpecifications[index]);
		DataManager.saveEntityAtPath<List<ModelSpecification>>(userModelSpecifications, userModelSpecificationsKey);
	}
	
	public void replaceUserModelSpecification(int atIndex, ModelSpecification specification){
		// The list indexer throws for an index outside the list, and that happens before anything
		// is saved.
		userModelSpecifications[atIndex] = specification;
		DataManager.saveEntityAtPath<List<ModelSpecification>>(userModelSpecifications, userModelSpecificationsKey);
	}
	
	public void deleteAll() {
		DataManager.deleteEntryAtPath(userModelSpecificationsKey);
		// Null caches make both getters reload and reselect on their next access.
		_userModelSpecifications = null;
		_currentShip = null;
	}
	
	#region private

	private ModelSpecification _currentShip;
	private List<ModelSpecification> _userModelSpecifications;

	private string userModelSpecificationsKey = "/saved_user_model_specifications.gd";

	#endregion

}
