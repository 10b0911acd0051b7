using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestConnection : GamePlayTestScript
{
	/// <summary>
	/// Only testAuth1 is run, and the encryption coroutines are not started from here.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Authentication");
		yield return StartCoroutine(testAuth1());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// This round-trips a UTF8 string through encryption, then Base64 encoding and decoding, then
	/// decryption.
	/// </summary>
	IEnumerator testAESEncryption()
	{
		// The secret decryption key
		CryptoAES crypto = new CryptoAES("<aes-key>", "<aes-iv>");

		// The message we want to encrypt...
		string message = "My message";

		// We need to encrypt the data as a stream of bytes and pass the data to the encrypt method 
		byte[] encrypted = crypto.encrypt(System.Text.Encoding.UTF8.GetBytes(message));
		
		// Encode crypted stream Base64 so we can view it (not important - just for help)
		string encryptedBase64 = Convert.ToBase64String(encrypted);
		Debug.Log(String.Format("encrypted base64: {0}", encryptedBase64));
		
		// To decrypt we are doing the reverse. We decrypt the crypted stream (from within the variable encrypted)
		byte[] e = Convert.FromBase64String(encryptedBase64);
		byte[] decrypted = crypto.decrypt(e);
	
		// Output the decrypted value. Note this converts the byte array to a string using UTF8 format
		string decryptedUFT8 = System.Text.Encoding.UTF8.GetString(decrypted);
		Debug.Log(String.Format("decrypted utf8: {0}", decryptedUFT8));
		test(decryptedUFT8, message, "Decrypted failed");
		
		yield return null;
	}
	
	IEnumerator testDecryptServer()
	{
		// The secret decryption key
		CryptoAES crypto = new CryptoAES("<aes-key>", "<aes-iv>");

		string message = "some_message";
		// This ciphertext must come from the same key and IV, or the decrypted text will not match
		// the message.
		string encryptedBase64 = "DEzddX22yt8lOoJlHIY7GQ==";
		
		byte[] e = Convert.FromBase64String(encryptedBase64);
		byte[] decrypted = crypto.decrypt(e);
		
		string decryptedUFT8 = System.Text.Encoding.UTF8.GetString(decrypted);
		Debug.Log(String.Format("decrypted utf8: {0}", decryptedUFT8));
		test(decryptedUFT8, message, "Decrypted failed");
		
		yield return null;
	}
	
	IEnumerator testConnection1()
	{
		yield return null;
	}
	
	IEnumerator testConnection2()
	{
		yield return null;
	}
	
	IEnumerator testAuth1()
	{
		yield return null;
		
	}
}
