/*
 * A single static state machine drives the client's startup, messaging and shutdown. Callers
 * record outcomes through the SetState overloads, then call GetNextState. GetNextState reads the
 * stored user request, task and error and stores the next task. Errors are compared as exact
 * combined values, and ReleaseSTM returns everything to NONE.
 */
namespace client.ui.helpers {
    using System;

    /// <summary>
    /// GetNextState walks NONE, INIT_WEB, INIT_CONN, LOGIN, VRF_VERSION, INIT_P2P, INIT_NET_LIST,
    /// VRF_P2P_CONN and VRF_DBSIZE, then alternates MSG_RECEIVING and MSG_LOOP while no error is
    /// stored.
    /// </summary>
    public enum CURRENT_TASK {
		NONE,
		INIT_WEB,
		INIT_CONN,
		LOGIN,
		INIT_P2P,
		INIT_NET_LIST,
		VRF_VERSION,
		MSG_LOOP,
		MSG_RECEIVING,
		VRF_NET_CONN,
		VRF_P2P_CONN,
		VRF_WEB_CONN,
		VRF_DBSIZE,
        ERROR_NET_CONN,
        ERROR_WEB_CONN,
        LOST_NET_CONN,
		STOPING,
		STOPED
	}

    /// <summary>
    /// The values are powers of two so they can combine; the machine tests exact combinations such
    /// as CONNECTION | NET_CONN = 5 and CONNECTION | WEB_CONN = 6.
    /// </summary>
    [Flags]
	public enum TYPE_ERROR {
		NONE		= 0,
		NET_CONN	= 1,
        WEB_CONN	= 2,
		CONNECTION	= 4,
		WEB_METHOD	= 8,
		INIT_P2P	= 16,
		REM_P2P		= 32,
		VALIDATION	= 64,
		VERSION		= 128,
        PASS_VALID  = 256,
        DBSIZE      = 512,
        WAIT_INIT_P2P = 1024,
        WEB_CONN_RESTORE = 2048,
        INIT_SERV_6887 = 4096,
        EXIT = 8192
	}

	/// <summary>
	/// GetNextState reacts only to STOP and EXIT; GetError and IsExitingThread react only to EXIT.
	/// </summary>
	public enum USER_TASK {
		NONE,
		GET_LIST,
		PROC_NEXT_UPDATING,
		CHANGE_CONN_TYPE,
		STOP,
		CHANGE_PASS,
		RESTORE,
		DB_CLEAN,
		CLIENT_UPDATE_ERROR,
		SKIP_CLIENT_UPDATE,
		CLIENT_UPDATE_ACCEPTED,
        EXIT
	}

    public abstract class STM {
        /// <summary>
        /// These fields are static, so every caller shares one machine. Each field shares its
        /// enum's name: inside this class a bare TYPE_ERROR is the field, while TYPE_ERROR.NONE
        /// still names the enum member.
        /// </summary>
        private static TYPE_ERROR TYPE_ERROR = TYPE_ERROR.NONE;
		private static CURRENT_TASK CURRENT_TASK = CURRENT_TASK.NONE;
		private static USER_TASK USER_TASK = USER_TASK.NONE;

		public static void SetState(USER_TASK userTask) {
			USER_TASK = userTask;
		}
	
		/// <summary>
		/// While STOPING is stored, every task but STOPED is ignored, so late progress reports
		/// cannot pull a stopping run back into work.
		/// </summary>
		public static void SetState (CURRENT_TASK currTask) {
			if (CURRENT_TASK.STOPING == CURRENT_TASK && 
				CURRENT_TASK.STOPED != currTask) return;
			CURRENT_TASK = currTask;
		}

		/// <summary>
		/// An exact INIT_P2P or REM_P2P error is sticky and blocks every later value, NONE
		/// included.
		/// </summary>
		public static void SetState (TYPE_ERROR typeError) {
			if (TYPE_ERROR.INIT_P2P == TYPE_ERROR ||
                TYPE_ERROR.REM_P2P == TYPE_ERROR)
				return;
			// A stored network failure (5) is kept against the web failures 6 and WEB_CONN |
			// WEB_METHOD = 10, so they cannot hide it; any other value overwrites it.
			if (TYPE_ERROR == (TYPE_ERROR.CONNECTION | TYPE_ERROR.NET_CONN))
				if (typeError == (TYPE_ERROR.CONNECTION | TYPE_ERROR.WEB_CONN) ||
                    typeError == (TYPE_ERROR.WEB_CONN |
                    TYPE_ERROR.WEB_METHOD)) 
				    return;

			TYPE_ERROR = typeError;
		}

		/// <summary>
		/// Checks run in priority order: first a STOP or EXIT request, then a fatal error, then the
		/// normal steps. The error is read but never cleared here, so a step advances only after
		/// the caller resets it.
		/// </summary>
		public static CURRENT_TASK GetNextState () {
			// Stopping takes two calls: a running task goes to STOPING, then to STOPED; once
			// STOPED, the later branches keep it there.
			if (USER_TASK.EXIT == USER_TASK || 
				USER_TASK.STOP == USER_TASK) {
				if (CURRENT_TASK != CURRENT_TASK.STOPING && 
					CURRENT_TASK != CURRENT_TASK.STOPED) 
					return SetValue(CURRENT_TASK.STOPING);
				else if (CURRENT_TASK == CURRENT_TASK.STOPING)
					return SetValue(CURRENT_TASK.STOPED);
			}

			// The same two-step stop applies to an exact INIT_P2P, REM_P2P or INIT_SERV_6887
			// error, whatever the current task.
			if (TYPE_ERROR.INIT_P2P == TYPE_ERROR ||
				TYPE_ERROR.REM_P2P == TYPE_ERROR ||
                TYPE_ERROR.INIT_SERV_6887 == TYPE_ERROR) {
				if (CURRENT_TASK != CURRENT_TASK.STOPING && 
					CURRENT_TASK != CURRENT_TASK.STOPED) 
					return SetValue(CURRENT_TASK.STOPING);
				else if (CURRENT_TASK == CURRENT_TASK.STOPING)
					return SetValue(CURRENT_TASK.STOPED);
			}
			// Each branch pairs a task with an exact error. The XOR tests match one value only:
			// (TYPE_ERROR ^ NET_CONN) == CONNECTION holds for 5, since 5 ^ 1 = 4, but not for
			// CONNECTION alone, since 4 ^ 1 = 5. The WEB_CONN forms match only 6 and 10. Waits
			// repeat their task, as VRF_P2P_CONN does under WAIT_INIT_P2P.
			if (CURRENT_TASK == CURRENT_TASK.NONE)
				return SetValue(CURRENT_TASK.INIT_WEB);
            else if (CURRENT_TASK == CURRENT_TASK.INIT_WEB && 
                     TYPE_ERROR == TYPE_ERROR.NONE)
				return SetValue(CURRENT_TASK.INIT_CONN);
            else if (CURRENT_TASK == CURRENT_TASK.INIT_WEB && 
                     TYPE_ERROR != TYPE_ERROR.NONE)
				return SetValue(CURRENT_TASK.STOPING);
			// CURRENT_TASK = INIT_CONN
            else if (CURRENT_TASK == CURRENT_TASK.INIT_CONN &&
                     TYPE_ERROR == TYPE_ERROR.NONE)
				return SetValue(CURRENT_TASK.LOGIN);
            else if (CURRENT_TASK == CURRENT_TASK.INIT_CONN &&
                     TYPE_ERROR != TYPE_ERROR.NONE)
				return SetValue(CURRENT_TASK.STOPING);
			// CURRENT_TASK = LOGIN
			else if (CURRENT_TASK == CURRENT_TASK.LOGIN &&
                     TYPE_ERROR == TYPE_ERROR.NONE)
                return SetValue(CURRENT_TASK.VRF_VERSION);
            else if (CURRENT_TASK == CURRENT_TASK.LOGIN &&
                     TYPE_ERROR != TYPE_ERROR.NONE)
				return SetValue(CURRENT_TASK.STOPING);
			// CURRENT_TASK = VRF_VERSION
			else if (CURRENT_TASK == CURRENT_TASK.VRF_VERSION && 
				     TYPE_ERROR == TYPE_ERROR.NONE) 
				return SetValue(CURRENT_TASK.INIT_P2P);

            else if (CURRENT_TASK == CURRENT_TASK.VRF_VERSION &&
                     TYPE_ERROR == TYPE_ERROR.VERSION)
                return SetValue(CURRENT_TASK.STOPING);
            else if (CURRENT_TASK == CURRENT_TASK.VRF_VERSION &&
                     TYPE_ERROR == TYPE_ERROR.WEB_CONN_RESTORE)
                return SetValue(CURRENT_TASK.MSG_LOOP);
            // CURRENT_TASK = INIT_P2P
			else if (CURRENT_TASK == CURRENT_TASK.INIT_P2P && 
				     TYPE_ERROR == TYPE_ERROR.NONE) 
                return SetValue(CURRENT_TASK.INIT_NET_LIST);
            else if (CURRENT_TASK == CURRENT_TASK.INIT_P2P && 
				     TYPE_ERROR != TYPE_ERROR.NONE)
				return SetValue(CURRENT_TASK.STOPING);
			// CURRENT_TASK = INIT_NET_LIST
            else if (CURRENT_TASK == CURRENT_TASK.INIT_NET_LIST &&
                     TYPE_ERROR == TYPE_ERROR.NONE)
                return SetValue(CURRENT_TASK.VRF_P2P_CONN);
            else if (CURRENT_TASK == CURRENT_TASK.INIT_NET_LIST &&
                     TYPE_ERROR != TYPE_ERROR.NONE)
				return SetValue(CURRENT_TASK.STOPING);

			else if (CURRENT_TASK == CURRENT_TASK.VRF_P2P_CONN &&
                     TYPE_ERROR == TYPE_ERROR.NONE)
                return SetValue(CURRENT_TASK.VRF_DBSIZE);
            else if (CURRENT_TASK == CURRENT_TASK.VRF_DBSIZE &&
                     TYPE_ERROR == TYPE_ERROR.NONE)
                return SetValue(CURRENT_TASK.MSG_RECEIVING);
            else if (CURRENT_TASK == CURRENT_TASK.VRF_P2P_CONN &&
                     TYPE_ERROR == TYPE_ERROR.WAIT_INIT_P2P)
				return SetValue(CURRENT_TASK.VRF_P2P_CONN);
            else if (CURRENT_TASK == CURRENT_TASK.VRF_P2P_CONN &&
                     (TYPE_ERROR ^ TYPE_ERROR.NET_CONN) == TYPE_ERROR.CONNECTION)
				return SetValue(CURRENT_TASK.STOPING);

			else if (CURRENT_TASK == CURRENT_TASK.MSG_RECEIVING && 
				     TYPE_ERROR == TYPE_ERROR.NONE) 
				return SetValue(CURRENT_TASK.MSG_LOOP);
            else if ((CURRENT_TASK == CURRENT_TASK.MSG_LOOP ||
                     CURRENT_TASK == CURRENT_TASK.MSG_RECEIVING) &&
                     ((TYPE_ERROR ^ TYPE_ERROR.NET_CONN) == TYPE_ERROR.CONNECTION ||
                      (TYPE_ERROR ^ TYPE_ERROR.WEB_CONN) == TYPE_ERROR.CONNECTION))
				return SetValue(CURRENT_TASK.ERROR_NET_CONN);

			else if (CURRENT_TASK == CURRENT_TASK.MSG_LOOP && 
				     TYPE_ERROR == TYPE_ERROR.NONE) 
				return SetValue(CURRENT_TASK.MSG_RECEIVING);
			else if ((CURRENT_TASK == CURRENT_TASK.MSG_LOOP ||
					  CURRENT_TASK == CURRENT_TASK.MSG_RECEIVING) &&
					((TYPE_ERROR ^ TYPE_ERROR.WEB_CONN) == TYPE_ERROR.WEB_METHOD))
				return SetValue(CURRENT_TASK.ERROR_WEB_CONN);
            else if (CURRENT_TASK == CURRENT_TASK.ERROR_WEB_CONN && 
				     TYPE_ERROR == TYPE_ERROR.NONE) 
				return SetValue(CURRENT_TASK.MSG_RECEIVING);

			else if (CURRENT_TASK == CURRENT_TASK.VRF_NET_CONN &&
                     (TYPE_ERROR ^ TYPE_ERROR.NET_CONN) == TYPE_ERROR.CONNECTION)
				return SetValue(CURRENT_TASK.VRF_NET_CONN);
			else if (CURRENT_TASK == CURRENT_TASK.VRF_WEB_CONN &&
					(TYPE_ERROR ^ TYPE_ERROR.NET_CONN) == TYPE_ERROR.CONNECTION)
				return SetValue(CURRENT_TASK.ERROR_NET_CONN);
			else if (CURRENT_TASK == CURRENT_TASK.VRF_WEB_CONN &&
					(TYPE_ERROR ^ TYPE_ERROR.WEB_CONN) == TYPE_ERROR.CONNECTION)
				return SetValue(CURRENT_TASK.VRF_WEB_CONN);
            else if (CURRENT_TASK == CURRENT_TASK.VRF_NET_CONN &&
				     TYPE_ERROR == TYPE_ERROR.NONE) 
                return SetValue(CURRENT_TASK.VRF_VERSION);
            else if (CURRENT_TASK == CURRENT_TASK.VRF_WEB_CONN &&
                     TYPE_ERROR == TYPE_ERROR.WEB_CONN_RESTORE)
                return SetValue(CURRENT_TASK.VRF_VERSION);
			
			else if (CURRENT_TASK == CURRENT_TASK.LOST_NET_CONN)
				return SetValue(CURRENT_TASK.STOPED);
            else if (CURRENT_TASK == CURRENT_TASK.STOPING)
				return SetValue(CURRENT_TASK.STOPED);
			else if (CURRENT_TASK == CURRENT_TASK.STOPED)
				return SetValue(CURRENT_TASK.STOPED);

			// Any unmatched pairing, such as ERROR_NET_CONN or a step holding an unlisted error,
			// resets the task to NONE, which leads to INIT_WEB on the next call.
			return SetValue(CURRENT_TASK.NONE);
		}

		/// <summary>
		/// Under an EXIT request, reading the error also clears it.
		/// </summary>
		public static TYPE_ERROR GetError() {
			if (USER_TASK.EXIT == USER_TASK)
				TYPE_ERROR = TYPE_ERROR.NONE;
			return TYPE_ERROR;
		}

        /// <summary>
        /// Also clears a sticky INIT_P2P or REM_P2P error, so the next GetNextState call starts at
        /// INIT_WEB.
        /// </summary>
        public static void ReleaseSTM() {
            TYPE_ERROR = TYPE_ERROR.NONE;
            CURRENT_TASK = CURRENT_TASK.NONE;
            USER_TASK = USER_TASK.NONE;
        }

        public static USER_TASK GetUState() { return USER_TASK; } 


		/// <summary>
		/// A STOP request or an INIT_SERV_6887 error also leads to STOPED but does not make this
		/// true.
		/// </summary>
		public static bool IsExitingThread {
			get {
				if (USER_TASK.EXIT == USER_TASK) return true;
				if (TYPE_ERROR.INIT_P2P == TYPE_ERROR || 
					TYPE_ERROR.REM_P2P == TYPE_ERROR) return true;
				return false;
			}
		}

		/// <summary>
		/// Writes directly, bypassing the STOPING guard in SetState, and returns the task so each
		/// branch records and reports it in one step.
		/// </summary>
		private static CURRENT_TASK SetValue(CURRENT_TASK currTask) {
			CURRENT_TASK = currTask;
			return CURRENT_TASK;
		}
	}
}
