/*
 * Keeps one controller component per concrete type for a character's GameObject and lets at most
 * one be enabled at a time. Switching behaviour therefore means disabling the old component and
 * enabling the new one. Callers configure a controller obtained through GetController before
 * calling SetNextController, because enabling it runs its Unity OnEnable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ControllerManager{
	
	private AbstractCharacterController activeController;
	/// <summary>
	/// Keyed by exact runtime type, so asking for a base class does not find a derived controller.
	/// </summary>
	private Dictionary<System.Type, AbstractCharacterController> availableControllers = new Dictionary<System.Type, AbstractCharacterController>();
	private GameObject gameObject;
	
	public ControllerManager( GameObject go ){
		this.gameObject = go;
	}
	
	/// <summary>
	/// Runs from both Awake and OnEnable, so entries are overwritten by type and Init is called
	/// again each time; every controller ends up disabled and none is active.
	/// </summary>
	public void Start() {
		activeController = null;
		foreach( AbstractCharacterController controller in gameObject.GetComponents<AbstractCharacterController>() ){
			availableControllers[ controller.GetType() ] = controller;
			controller.Init();
			controller.enabled = false;
		}
	}
	
	public bool SetNextController<TController>() where TController : AbstractCharacterController{
		return this.SetNextController( typeof( TController ) );
	}
	
	public bool SetNextController( System.Type typeOfController ){
		// A null type stops the current controller and leaves none active.
		if( typeOfController == null ){
			activeController.enabled = false;
			activeController = null;
			return true;
		}

		// Requesting the controller that is already active reports success without re-enabling it,
		// so its OnEnable does not run again.
		if( activeController != null && typeOfController == activeController.GetType() ){
			return true;
		}
		
		// An unknown type logs a warning and returns false, leaving the current controller
		// running.
		if( !availableControllers.ContainsKey( typeOfController ) ){
			ValbezoDebug.LogWarning( "[Character][Controller] " + typeOfController + " is not an available controller for the character! Did you forget to add the script to the character game object?" );
			return false;
		}
		
		AbstractCharacterController newController = availableControllers[ typeOfController ];
		
		if( activeController != null ){
			activeController.enabled = false;
		}
		
		activeController = newController;
		activeController.enabled = true;
		
		return true;
	}
	
	public System.Type GetCurrentControllerType(){
		if( activeController != null ){
			return activeController.GetType();
		}
		return null;
	}
	
	public AbstractCharacterController GetCurrentController(){
		return activeController;
	}
	
	public bool HasController<TController>() where TController : AbstractCharacterController{
		return this.HasController( typeof( TController ) );
	}
	
	public bool HasController( System.Type typeOfController ){
		return availableControllers.ContainsKey( typeOfController );
	}
	
	public TController GetController<TController>() where TController : AbstractCharacterController{
		// Returns null when no component of exactly that type was collected.
		return GetController( typeof( TController ) ) as TController;
	}
	
	public AbstractCharacterController GetController( System.Type typeOfController ){
		return availableControllers.ContainsKey( typeOfController ) ? availableControllers[ typeOfController ] : null;
	}
	
}
