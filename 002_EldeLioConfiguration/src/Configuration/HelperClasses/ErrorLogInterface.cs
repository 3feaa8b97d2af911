using System;
using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio.Configuration.HelperClasses {
	/// <summary>
	/// This Interface defines th normalized norm-description of results of an A2L-conversion or -comparison
	/// </summary>
	public interface ISignalInMessage {
		IMalSignal MalSignal { get; }
		int StartBit { get; }
		int BitCount { get; }
		ByteOrder ByteOrder { get; }
		bool IsSuperimposed { get; }
		bool IsOutOfRange { get; }
		List<int> SharedBits { get; }
		List<int> LostBits { get; }
	}

	public enum A2LConverterCommand {
		Convert,
		Compare,
		Decompress
	}

	public enum SyntaxConverterErrorCode {
		/// <summary>
		/// NoError is the first member and so has the value 0; a default or uninitialized
		/// SyntaxConverterErrorCode therefore reads as NoError.
		/// </summary>
		NoError,
		/// <summary>
		/// Later members take consecutive values from 1, so inserting or reordering a member shifts
		/// every following numeric value.
		/// </summary>
		SyntaxErrorNear,
		IllegalCharacter,
		CannotFollow, /*{0} Element ist hier nicht zulässig*/
		InvalidStartingElementInExpression,/*Ein Ausdruck kann nicht mit {0} beginnen*/
		IllegalFunctionArgumentCount,
		MissingFunctionArguments,
		BracketLevelMismatch,
		InvalidOperand,
		InactiveSignal,
		InactiveTrigger,
		InactiveMethod,
		InvalidParameterKey,
		InactiveStation,
		InvalidDaqList,
		InactiveDataset,
		InactivePartition,
		AmbiguousOperandName
	}
}
