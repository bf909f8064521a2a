/*
 * A small state machine over a struct state type. Configure registers one entity per state and
 * returns it as a Transition for chaining criteria and enter, leave and per-update handlers. Start
 * enters the default state. Each Update runs the current state's handlers and then takes at most
 * one transition. Stop leaves the current state without resetting it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Automata<State> where State : struct {
  public delegate bool Criterion();
  public delegate void Handler();

  public class Transition {
    protected Dictionary<State, Criterion> criteria;
    protected Handler onEnterHandlers;
    protected Handler onLeaveHandlers;
    protected Handler onStateHandlers;

    /// <summary>
    /// All three handler chains start as the no-op Delegate.Empty, so invoking them never meets a
    /// null delegate, even when no handler was added.
    /// </summary>
    protected Transition() {
      this.criteria = new Dictionary<State, Criterion>();
      this.onEnterHandlers = Delegate.Empty;
      this.onLeaveHandlers = Delegate.Empty;
      this.onStateHandlers = Delegate.Empty;
    }

    /// <summary>
    /// Adding the same target state twice throws from Dictionary.Add; returning this lets calls be
    /// chained.
    /// </summary>
    public Transition Transit(State toState, Criterion criterion) {
      this.criteria.Add(toState, criterion);
      return this;
    }

    public Transition OnState(Handler handler) {
      this.onStateHandlers += handler;
      return this;
    }

    public Transition OnEnter(Handler handler) {
      this.onEnterHandlers += handler;
      return this;
    }

    public Transition OnLeave(Handler handler) {
      this.onLeaveHandlers += handler;
      return this;
    }
  }

  protected class Entity : Transition {
    public Entity() {
    }

    public void Call() {
      this.onStateHandlers();
    }

    public void Enter() {
      this.onEnterHandlers();
    }

    public void Leave() {
      this.onLeaveHandlers();
    }

    public State? Next() {
      // The first entry, in dictionary enumeration order, whose criterion returns true wins, and
      // later criteria are not evaluated; null means stay in the current state.
      foreach (var entry in criteria) {
        if (entry.Value())  {
          return entry.Key;
        }
      }

      return null;
    }
  }

  protected bool running = false;
  protected State currentState;
  protected State defualtState;
  protected Dictionary<State, Entity> stateEntities;

  public Automata(State defualtState) {
    this.running = false;
    this.currentState = defualtState;
    this.defualtState = defualtState;
    this.stateEntities = new Dictionary<State, Entity>();
  }

  public void Start() {
    this.running = true;
    this.currentState = defualtState;
    if (stateEntities.ContainsKey(currentState)) {
      var current = stateEntities[currentState];
      current.Enter();
    }
  }

  public void Stop() {
    this.running = false;
    if (stateEntities.ContainsKey(currentState)) {
      var current = stateEntities[currentState];
      current.Leave();
    }
  }

  public void Update() {
    if (running && stateEntities.ContainsKey(currentState)) {
      var current = stateEntities[currentState];
      // Handlers run before criteria are checked, so a state entered during this Update gets its
      // first OnState call on the next Update.
      current.Call();
      Transit(current);
    }
  }

  public Transition Configure(State state) {
    var entity = new Entity();
    stateEntities.Add(state, entity);
    return entity;
  }

  protected void Transit(Entity currentState) {
    var state = currentState.Next();
    if (state != null) {
      // The target must have been configured. The lookup runs before Leave, so an unconfigured
      // target throws while the current state is still unchanged.
      var entry = stateEntities[(State)state];
      currentState.Leave();
      this.currentState = (State)state;
      entry.Enter();
    }
  }
}
