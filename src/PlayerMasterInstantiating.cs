// Raised when the local fighter has been spawned (MultiplayerManager.instantiating).
internal delegate void PlayerMasterInstantiating();
