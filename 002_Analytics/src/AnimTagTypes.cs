public enum AnimTagTypes
{
   /// <summary>
   /// Unknown is -1, so an unset or zeroed value reads as Attack.
   /// </summary>
   Unknown = -1,         //don't know
   Attack = 0,           //this is when the attack can actually do the damage --movie pause
   Sound = 1,            //sound effect
   Spawn = 2,            //projectile spawn
   Data = 3,             //data tag
   CallMethod = 4,       //call method
   ImpactEffect = 5
};
