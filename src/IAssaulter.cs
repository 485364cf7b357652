/*
 * Contract for an object with an assault kind and a coroutine that receives a batch of pirates.
 */
using System.Collections;

public interface IAssaulter {
	AssaultType Type { get; }
	IEnumerator TakePirates(cscr_Pirate[] pirates);
}
