/*
 * Gives named integer ids for input actions, map categories, controller layouts and players, so
 * code can refer to them by name instead of raw numbers. Action and Player constants carry
 * Rewired.Dev attributes that hold a category and a friendly name beside each id. Every class here
 * is static and partial, so more members may be declared in other parts of the same class. These
 * are const fields, so their values are copied into calling code at compile time. A changed number
 * only takes effect in assemblies rebuilt against it.
 */
namespace RewiredConsts {
    public static partial class Action {
        
        // Assignment
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Assignment", friendlyName="JoinGame")]
        public const int JoinGame = 0;
        
        // Gameplay
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="MoveLeft")]
        public const int MoveLeft = 47;
        /// <summary>
        /// The four movement ids are declared in left, right, up, down order but numbered 47, 49,
        /// 48, 46. Code must use the names and never assume that neighbouring declarations hold
        /// consecutive ids.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="MoveRight")]
        public const int MoveRight = 49;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="MoveUp")]
        public const int MoveUp = 48;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="MoveDown")]
        public const int MoveDown = 46;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="LightAttack")]
        public const int LightAttack = 11;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="HeavyAttack")]
        public const int HeavyAttack = 12;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="BlockAndRoll")]
        public const int BlockAndRoll = 25;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="Jump")]
        public const int Jump = 13;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="NPCTalk")]
        public const int NPCTalk = 40;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="PickUpItem")]
        public const int PickUpItem = 14;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="BuyItem")]
        public const int BuyItem = 41;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="UseItem")]
        public const int UseItem = 15;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="DiscardItem")]
        public const int DiscardItem = 20;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="PrevItem")]
        public const int PrevItem = 17;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="NextItem")]
        public const int NextItem = 18;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="SkillPanel")]
        public const int SkillPanel = 26;
        /// <summary>
        /// Skill1 through Skill4 run consecutively from 36 to 39, so Skill1 + n gives skill n + 1
        /// for n from 0 to 3. For example, 36 + 2 = 38 is Skill3.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="Skill1")]
        public const int Skill1 = 36;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="Skill2")]
        public const int Skill2 = 37;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="Skill3")]
        public const int Skill3 = 38;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="Skill4")]
        public const int Skill4 = 39;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="StatusPanel")]
        public const int StatusPanel = 16;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="PrevPage")]
        public const int PrevPage = 42;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="NextPage")]
        public const int NextPage = 43;
        /// <summary>
        /// No two Action constants share a value. The ids span 0 (JoinGame) to 51 (IngameMenu) with
        /// gaps between them, so a new action must avoid every value already listed to keep the ids
        /// distinct.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Gameplay", friendlyName="IngameMenu")]
        public const int IngameMenu = 51;
        
        // UI
        [Rewired.Dev.ActionIdFieldInfo(categoryName="UI", friendlyName="UIHorizontal")]
        public const int UIHorizontal = 2;
        /// <summary>
        /// UIVertical is 1 and UIHorizontal is 2, the reverse of their declaration order.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName="UI", friendlyName="UIVertical")]
        public const int UIVertical = 1;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="UI", friendlyName="UISubmit")]
        public const int UISubmit = 3;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="UI", friendlyName="UICancel")]
        public const int UICancel = 4;
        /// <summary>
        /// UIX and UIY sit at 34 and 35, apart from the other UI ids, which run from 1 to 4.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName="UI", friendlyName="UIX")]
        public const int UIX = 34;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="UI", friendlyName="UIY")]
        public const int UIY = 35;
    }
    
    public static partial class Category {
        
        /// <summary>
        /// Category ids run contiguously from 0 to 4, in declaration order.
        /// </summary>
        public const int Default = 0;
        public const int Assignment_Map = 1;
        public const int System_Map = 2;
        public const int Gameplay_Map = 3;
        public const int UI_Map = 4;
    }
    
    public static partial class Layout {
        
        public static partial class CustomController {
            
            /// <summary>
            /// Each Layout subclass defines its own Default as 0, so the enclosing controller-type
            /// class tells these ids apart, not the number.
            /// </summary>
            public const int Default = 0;
        }
        
        public static partial class Joystick {
            
            public const int Default = 0;
        }
        
        public static partial class Keyboard {
            
            public const int Default = 0;
        }
        
        public static partial class Mouse {
            
            public const int Default = 0;
        }
    }
    
    public static partial class Player {
        
        /// <summary>
        /// System is 9999999, far outside the contiguous range used by Player1 to Player9.
        /// </summary>
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="System")]
        public const int System = 9999999;
        /// <summary>
        /// Player ids are zero-based: PlayerN holds N - 1, so Player1 is 0 and Player9 is 8.
        /// </summary>
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player1")]
        public const int Player1 = 0;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player2")]
        public const int Player2 = 1;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player3")]
        public const int Player3 = 2;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player4")]
        public const int Player4 = 3;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player5")]
        public const int Player5 = 4;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player6")]
        public const int Player6 = 5;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player7")]
        public const int Player7 = 6;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player8")]
        public const int Player8 = 7;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Player9")]
        public const int Player9 = 8;
    }
}
